namespace GARRINIX.Devices
{
    /// <summary>
    /// Bit tests on bytes of receiver messages.
    /// </summary>
    public static class ByteExtensions
    {
        /// <summary>
        /// True when bit <paramref name="bit"/> is set; bit 0 is the least significant.
        /// </summary>
        public static bool IsBitSet(this byte value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }
    }
}
