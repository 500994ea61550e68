// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// How a serial port changed; values combine as flags.
    /// </summary>
    [Flags]
    public enum SerialPortChangedEventType
    {
        /// <summary>
        /// The port connected.
        /// </summary>
        Connected = 1,

        /// <summary>
        /// The port closed.
        /// </summary>
        SerialPortClosed = 2
    }
}
