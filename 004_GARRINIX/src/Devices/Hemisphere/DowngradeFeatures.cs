/*
 * Reduced-feature values, each a distinct power of two from 1 to 0x20.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum DowngradeFeatures
    {
        None = 0,
        OneHertz = 0x1,
        FiveHertz = 0x2,
        ZeroHertz = 0x4,
        ChinaGeofence = 8,
        BeidouOnly = 16,
        LowPerformance = 0x20
    }
}
