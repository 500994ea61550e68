/*
 * Reports whether an operation succeeded, with an optional message; a failure must carry an
 * exception.
 */
using System;

namespace Geode.Core.Model
{
    public class SuccessMessageEventArgs : EventArgs
    {
        public SuccessMessageEventArgs(bool success, string message = null, Exception exception = null)
        {
            Success = success;
            Message = message;

            if (!Success)
            {
                if (exception == null)
                {
                    throw new ArgumentException("Exception cannot be null when Success is false.");
                }

                // Only reached on failure, so an exception passed with a success is dropped and
                // stays null.
                Exception = exception;
            }
        }

        public Exception Exception { get; set; }

        public string Message { get; set; }

        public bool Success { get; set; }
    }
}
