namespace GARRINIX
{
    /// <summary>
    /// Indicates the severity of a safety condition.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Indicates the safety condition is not severe and may not require action
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Indicates the safety condition is a warning that requires action
        /// </summary>
        Warning = 1,
        /// <summary>
        /// Indicates the safety condition is a serious error that may result in damage.
        /// </summary>
        Error = 2,
        /// <summary>
        /// The safety condition is cleared and the system is safe to operate.
        /// </summary>
        Success = 3
    }
}
