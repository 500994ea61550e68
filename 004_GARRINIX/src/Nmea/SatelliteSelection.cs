namespace GARRINIX.Nmea
{
    /// <summary>
    /// How the receiver picks 2D or 3D mode (GSA mode 1: M manual, A automatic).
    /// </summary>
    public enum SatelliteSelection
    {
        Automatic = 0,
        Manual
    }
}
