/*
 * Satellite-based augmentation system choices, with Auto as zero and None last.
 */
namespace GARRINIX.Devices
{
    public enum SBAS
    {
        Auto = 0,
        EGNOS,
        GAGAN,
        MSAS,
        SDCM,
        SouthPAN,
        WAAS,
        None
    }
}
