namespace GARRINIX.Nmea
{
    /// <summary>
    /// Unit of an NMEA distance field (M metres, F feet).
    /// </summary>
    public enum NmeaUnit
    {
        Unknown = 0,
        Meters,
        Feet
    }
}
