namespace TeachBoard.Encode
{
    /// <summary>
    /// State of the encoding process, reported by EncodeElapsed and EncodeCompletion.
    /// </summary>
    public enum EncodeState
    {
        Start,
        Import,
        Export,
        Complete,
        /// <summary>Encoding ended with an error; no complete output was written.</summary>
        Failure
    }
}
