// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common
{
    /// <summary>
    /// Byte order of a multi-byte value.
    /// </summary>
    public enum Endianness
    {
        /// <summary>
        /// Least significant byte first.
        /// </summary>
        LittleEndian,

        /// <summary>
        /// Most significant byte first.
        /// </summary>
        BigEndian
    }
}
