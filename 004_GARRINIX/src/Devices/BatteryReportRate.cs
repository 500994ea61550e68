/*
 * Ordinal codes for battery report intervals; the values are not seconds.
 */
namespace GARRINIX.Devices
{
    public enum BatteryReportRate
    {
        Disabled = 0,
        OneSecond = 1,
        TwoSecond = 2,
        FiveSecond = 3,
        TenSecond = 4,
        ThirtySecond = 5,
        Minute = 6
    }
}
