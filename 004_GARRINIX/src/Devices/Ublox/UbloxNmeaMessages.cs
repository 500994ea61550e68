namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Message ids of the standard NMEA messages (class 0xF0) in u-blox commands.
    /// </summary>
    public enum UbloxNmeaMessages : byte
    {
        Gga = 0x00,
        Gll = 0x01,
        Gsa = 0x02,
        Gsv = 0x03,
        Rmc = 0x04,
        Vtg = 0x05,
        Gst = 0x07,
        Zda = 0x08,
        Gns = 0x0D,
        Vlw = 0x0F,
        Gpq = 0x40,
        Txt = 0x41,
        Gnq = 0x42,
        Glq = 0x43,
        Gbq = 0x44
    }
}
