namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Main talker id of CFG-NMEA (mainTalkerId); the value is the byte sent.
    /// </summary>
    public enum NmeaTalkerIds
    {
        Auto = 0,
        Gp = 1,
        Gl = 2,
        Gn = 3,
        Ga = 4,
        Gb = 5
    }
}
