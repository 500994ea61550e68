namespace GARRINIX.Logging
{
    /// <summary>
    /// Library-wide debug trace, written to the debugger output.
    /// </summary>
    public sealed class Logger
    {
        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static Logger Instance { get; } = new Logger();

        private Logger()
        {
        }

        /// <summary>
        /// Writes a debug message.
        /// </summary>
        public void Debug(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }
    }
}
