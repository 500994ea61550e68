/*
 * Correction source kinds numbered consecutively from None at zero through B2BPPP at fifteen, with
 * ALL set explicitly to sixteen.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum CorrectionSourceType
    {
        None = 0,
        SBAS,
        CMR,
        DFX,
        EDIF,
        ROX,
        RTCM2,
        RTCM3,
        RTCM_23,
        ARTK,
        ATLAS,
        BEIDOU,
        NTRIP_CONNECTING,
        NTRIP,
        ALTPPP,
        B2BPPP,
        ALL = 16
    }
}
