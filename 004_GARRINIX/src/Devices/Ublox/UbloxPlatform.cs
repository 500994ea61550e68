namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Dynamic platform model of CFG-NAV5 (dynModel); the value is the byte sent.
    /// </summary>
    public enum UbloxPlatform : byte
    {
        Portable = 0,
        Stationary = 2,
        Pedestrian = 3,
        Automotive = 4,
        Sea = 5,
        Airborne1G = 6,
        Airborne2G = 7,
        Airborne4G = 8
    }
}
