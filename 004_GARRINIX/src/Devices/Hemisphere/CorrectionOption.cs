/*
 * Correction sources a user can pick, with Unknown as zero.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum CorrectionOption
    {
        Unknown = 0,
        Auto,
        ATLAS,
        SBAS,
        NTRIP,
        None
    }
}
