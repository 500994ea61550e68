namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Position fixing mode of CFG-NAV5 (fixMode); the value is the byte sent.
    /// </summary>
    public enum PositionFixingMode : byte
    {
        Auto2D3D = 3
    }
}
