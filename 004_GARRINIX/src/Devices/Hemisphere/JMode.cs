/*
 * Receiver mode choices, numbered consecutively from Base at zero through GloOff.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum JMode
    {
        Base = 0,
        FixLoc,
        Forest,
        GloFix,
        GpsOnly,
        L1Only,
        Mixed,
        NullNmea,
        SbasNoRtk,
        SbasR,
        SureTrack,
        TimeKeep,
        Tunnel,
        GloOff
    }
}
