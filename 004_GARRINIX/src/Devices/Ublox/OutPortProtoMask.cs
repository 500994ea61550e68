using System;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Output protocols of a port (CFG-PRT outProtoMask); the values are bits.
    /// </summary>
    [Flags]
    public enum OutPortProtoMask : short
    {
        OutUbx = 1,
        OutNmea = 2,
        OutRtcm3 = 0x20
    }
}
