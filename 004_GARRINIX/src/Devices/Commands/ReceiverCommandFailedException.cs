/*
 * Exception for a failed receiver command, optionally carrying the command involved; Command stays
 * null when the message-only constructor is used.
 */
using System;

namespace GARRINIX.Devices.Commands
{
    public class ReceiverCommandFailedException : Exception
    {
        #region constructor
        public ReceiverCommandFailedException(string message)
            : base(message)
        {
        }

        public ReceiverCommandFailedException(string message, ReceiverCommand command)
            : base(message)
        {
            Command = command;
        }
        #endregion

        #region properties
        public ReceiverCommand Command { get; private set; }
        #endregion
    }

}
