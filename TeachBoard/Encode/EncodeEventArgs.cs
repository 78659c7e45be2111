using System;

namespace TeachBoard.Encode
{
    /// <summary>Encodeing completion event arguments.</summary>
    public class EncodeCompletionEventArgs : EventArgs
    {
        /// <summary>State of encoding process.</summary>
        public EncodeState State { get; private set; }

        /// <summary>Encoding output path.</summary>
        public string OutcomePath { get; private set; }

        /// <summary>Creates EncodeCompletionEventArgs.</summary>
        /// <param name="st">The state of encoding process.</param>
        /// <param name="path">The encoding output path.</param>
        public EncodeCompletionEventArgs(EncodeState st, string path)
        {
            // Both values are set only here because the setters are private, so handlers receive a
            // fixed snapshot of the result.
            State = st;
            OutcomePath = path;
        }
    }

    /// <summary>Encoding process event arguments.</summary>
    public class EncodeElapsedEventArgs : EventArgs
    {
        /// <summary>State of encoding process.</summary>
        public EncodeState State { get; private set; }

        /// <summary>Encoding current value.</summary>
        public double CurrentValue { get; private set; }

        /// <summary>Encoding maximum value.</summary>
        public double MaxValue { get; private set; }

        /// <summary>Create EncodingEventArgs with default value.</summary>
        /// <param name="st">The state of encoding process.</param>
        public EncodeElapsedEventArgs(EncodeState st) : this(st, 0, 0) { }

        /// <summary>Create EncodingEventArgs.</summary>
        /// <param name="st">The state of encoding process.</param>
        /// <param name="current">The current value.</param>
        /// <param name="max">The max value.</param>
        public EncodeElapsedEventArgs(EncodeState st, double current, double max)
        {
            // The single-argument constructor passes 0 for current and max. A handler computing
            // current divided by max must therefore check for a zero MaxValue first.
            State = st;
            CurrentValue = current;
            MaxValue = max;
        }
    }
}
