namespace GARRINIX.Positioning
{
    /// <summary>
    /// Status of the GNSS position of a device. Aliases are other names callers use for the same status.
    /// </summary>
    public enum GnssPositionStatus
    {
        /// <summary>
        /// NMEA processing is off (the default).
        /// </summary>
        Disabled = 0,
        Initializing = 1,
        NoData = 2,
        NotReceiving = NoData,
        Disconnected = 3,
        NotConnected = Disconnected,
        NoFix = 4,
        TimeOut = 5,
        Error = 6
    }
}
