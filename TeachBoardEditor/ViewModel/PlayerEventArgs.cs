using System;

namespace TeachBoardEditor.ViewModel
{
	/// <summary>
	/// The sound has been opened; Duration is its length.
	/// </summary>
	public class PlayerOpenedEventArgs : EventArgs
	{
		public TimeSpan Duration { get; private set; }

		public PlayerOpenedEventArgs(TimeSpan duration)
		{
			Duration = duration;
		}
	}

	/// <summary>
	/// The sound could not be played; Unsupported is true when its format or codec is not supported.
	/// </summary>
	public class PlayerFailedEventArgs : EventArgs
	{
		public bool Unsupported { get; private set; }

		public PlayerFailedEventArgs(bool unsupported)
		{
			Unsupported = unsupported;
		}
	}

	/// <summary>
	/// The sound has played to its end.
	/// </summary>
	public class PlayerEndedEventArgs : EventArgs
	{
		public PlayerEndedEventArgs()
		{
		}
	}
}
