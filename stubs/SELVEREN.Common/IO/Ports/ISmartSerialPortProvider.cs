// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// Supplies serial ports by name.
    /// </summary>
    public interface ISmartSerialPortProvider : IDisposable
    {
        /// <summary>
        /// Gets the port of the given name.
        /// </summary>
        /// <param name="portName">Name of the port.</param>
        /// <param name="allowVirtualization">Whether a virtual port may be returned.</param>
        ISerialPort GetPort(string portName, bool allowVirtualization = true);
    }
}
