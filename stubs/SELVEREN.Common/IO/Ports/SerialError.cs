// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common.IO.Ports
{
    /// <summary>
    /// An error a serial port reports.
    /// </summary>
    public enum SerialError
    {
        /// <summary>
        /// A framing error.
        /// </summary>
        Frame,

        /// <summary>
        /// A character-buffer overrun; the next character is lost.
        /// </summary>
        Overrun,

        /// <summary>
        /// The input buffer overflowed.
        /// </summary>
        RXOver,

        /// <summary>
        /// A parity error.
        /// </summary>
        RXParity,

        /// <summary>
        /// The output buffer is full.
        /// </summary>
        TXFull
    }
}
