// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// Tells which port changed, how, and whether the change was unexpected.
    /// </summary>
    public class SerialPortChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one port change.
        /// </summary>
        /// <param name="port">The port that changed.</param>
        /// <param name="type">How it changed.</param>
        /// <param name="isUnexpected">Whether the change was unexpected, such as a lost link.</param>
        public SerialPortChangedEventArgs(ISerialPort port, SerialPortChangedEventType type, bool isUnexpected = false)
        {
            Port = port;
            EventType = type;
            IsUnexpected = isUnexpected;
        }

        /// <summary>
        /// Gets the port that changed.
        /// </summary>
        public ISerialPort Port { get; }

        /// <summary>
        /// Gets how the port changed.
        /// </summary>
        public SerialPortChangedEventType EventType { get; }

        /// <summary>
        /// Gets whether the change was unexpected.
        /// </summary>
        public bool IsUnexpected { get; }
    }
}
