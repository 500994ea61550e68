/*
 * Input protocol bit flags stored in a short, and constellation identifiers numbered from Gps at
 * zero.
 */
using System;

namespace GARRINIX.Devices.Ublox
{
    [Flags]
    public enum InProtoMask : short
    {
        InUbx = 1,
        InNmea = 2,
        InRtcm = 4
    }

    public enum GnssConstellations
    {
        Gps = 0,
        Sbas = 1,
        Galileo = 2,
        BeiDou = 3,
        Imes = 4,
        Qzss = 5,
        Glonass = 6
    }
}
