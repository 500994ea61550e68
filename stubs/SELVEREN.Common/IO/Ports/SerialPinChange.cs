// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// A control pin change of a serial port.
    /// </summary>
    public enum SerialPinChange
    {
        /// <summary>
        /// The carrier detect (CD) line changed.
        /// </summary>
        CDChanged
    }
}
