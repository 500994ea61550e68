// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common
{
    /// <summary>
    /// Converts integers to and from bytes in a chosen byte order, whatever the byte order of the
    /// host. Reads default to little-endian.
    /// </summary>
    public static class EndianAwareBitConverter
    {
        /// <summary>
        /// Gets the two bytes of the value in the given byte order.
        /// </summary>
        public static byte[] GetBytes(short value, Endianness endianness)
        {
            return GetBytes(unchecked((ushort)value), endianness);
        }

        /// <summary>
        /// Gets the two bytes of the value in the given byte order.
        /// </summary>
        public static byte[] GetBytes(ushort value, Endianness endianness)
        {
            return ToByteArray(value, 2, endianness);
        }

        /// <summary>
        /// Gets the four bytes of the value in the given byte order.
        /// </summary>
        public static byte[] GetBytes(int value, Endianness endianness)
        {
            return GetBytes(unchecked((uint)value), endianness);
        }

        /// <summary>
        /// Gets the four bytes of the value in the given byte order.
        /// </summary>
        public static byte[] GetBytes(uint value, Endianness endianness)
        {
            return ToByteArray(value, 4, endianness);
        }

        /// <summary>
        /// Reads a 16-bit signed integer from two bytes at startIndex.
        /// </summary>
        public static short ToInt16(byte[] value, int startIndex, Endianness endianness = Endianness.LittleEndian)
        {
            return unchecked((short)FromByteArray(value, startIndex, 2, endianness));
        }

        /// <summary>
        /// Reads a 16-bit unsigned integer from two bytes at startIndex.
        /// </summary>
        public static ushort ToUInt16(byte[] value, int startIndex, Endianness endianness = Endianness.LittleEndian)
        {
            return unchecked((ushort)FromByteArray(value, startIndex, 2, endianness));
        }

        /// <summary>
        /// Reads a 32-bit signed integer from four bytes at startIndex.
        /// </summary>
        public static int ToInt32(byte[] value, int startIndex, Endianness endianness = Endianness.LittleEndian)
        {
            return unchecked((int)FromByteArray(value, startIndex, 4, endianness));
        }

        /// <summary>
        /// Reads a 32-bit unsigned integer from four bytes at startIndex.
        /// </summary>
        public static uint ToUInt32(byte[] value, int startIndex, Endianness endianness = Endianness.LittleEndian)
        {
            return FromByteArray(value, startIndex, 4, endianness);
        }

        private static byte[] ToByteArray(uint value, int length, Endianness endianness)
        {
            var bytes = new byte[length];
            for (var i = 0; i < length; i++)
            {
                // i counts bytes from the least significant one.
                var index = endianness == Endianness.LittleEndian ? i : length - 1 - i;
                bytes[index] = unchecked((byte)(value >> (8 * i)));
            }

            return bytes;
        }

        private static uint FromByteArray(byte[] value, int startIndex, int length, Endianness endianness)
        {
            uint result = 0;
            for (var i = 0; i < length; i++)
            {
                // i counts bytes from the least significant one.
                var index = endianness == Endianness.LittleEndian ? i : length - 1 - i;
                result |= (uint)value[startIndex + index] << (8 * i);
            }

            return result;
        }
    }
}
