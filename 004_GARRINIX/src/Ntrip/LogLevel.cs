namespace GARRINIX.Ntrip
{
    /// <summary>
    /// Level of an entry in the NTRIP status log.
    /// </summary>
    public enum LogLevel
    {
        Trace = 0,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,

        /// <summary>
        /// Shown in the status log only, never written to the logger.
        /// </summary>
        AdvancedDebug
    }
}
