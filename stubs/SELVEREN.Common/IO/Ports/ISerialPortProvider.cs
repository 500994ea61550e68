// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// Supplies a serial port.
    /// </summary>
    public interface ISerialPortProvider
    {
        /// <summary>
        /// Gets a serial port.
        /// </summary>
        /// <param name="allowVirtualization">Whether a virtual port may be returned.</param>
        ISerialPort GetPort(bool allowVirtualization);
    }
}
