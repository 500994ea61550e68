/*
 * Exception type that adds no state of its own, only passing a message and optionally an inner
 * cause to Exception's constructors.
 */
using System;

namespace Geode.Core.Model
{
    public class ReceiverConnectionFailedException : Exception
    {
        #region Constructors

        public ReceiverConnectionFailedException(string message)
            :base(message)
        {
        }

        /// <summary>
        /// The cause stays readable through InnerException.
        /// </summary>
        public ReceiverConnectionFailedException(string message, Exception innerException)
            :base(message, innerException)
        {
        }

        #endregion Constructors
    }
}
