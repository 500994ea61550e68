// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common
{
    /// <summary>
    /// Carries an exception to the handlers of an error event.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for the given exception.
        /// </summary>
        /// <param name="exception">The exception that occurred.</param>
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// Gets the exception that occurred.
        /// </summary>
        public Exception Exception { get; }
    }
}
