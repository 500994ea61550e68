namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// UTC standard of CFG-NAV5 (utcStandard); the value is the byte sent.
    /// </summary>
    public enum UbloxUtcStandard : byte
    {
        /// <summary>
        /// The receiver picks the standard from the GNSS configuration.
        /// </summary>
        Unspecified = 0
    }
}
