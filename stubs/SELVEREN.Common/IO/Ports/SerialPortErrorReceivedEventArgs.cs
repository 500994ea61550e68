// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// Tells which error a serial port reported.
    /// </summary>
    public class SerialPortErrorReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one port error.
        /// </summary>
        /// <param name="eventType">The error.</param>
        public SerialPortErrorReceivedEventArgs(SerialError eventType)
        {
            EventType = eventType;
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        public SerialError EventType { get; }
    }
}
