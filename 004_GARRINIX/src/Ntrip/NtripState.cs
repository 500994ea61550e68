namespace GARRINIX.Ntrip
{
    /// <summary>
    /// State of the NTRIP corrections as seen from the receiver's fix.
    /// </summary>
    public enum NtripState
    {
        /// <summary>
        /// NTRIP is not running (the default).
        /// </summary>
        Inactive = 0,

        /// <summary>
        /// The stream was lost or could not be opened.
        /// </summary>
        Disconnected,

        /// <summary>
        /// The stream is open but the fix is not yet RTK.
        /// </summary>
        Connecting,

        /// <summary>
        /// The receiver reports an RTK or RTK float fix.
        /// </summary>
        CorrectionsApplied
    }
}
