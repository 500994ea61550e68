/*
 * Navigation solution modes, numbered from NoFix at zero up to Manual at seven.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum HemisphereNavMode
    {
        NoFix = 0,
        Fix2DNoDiff,
        Fix3DNoDiff,
        Fix2DDiff,
        Fix3DDiff,
        RtkFloat,
        RtkFixed,
        Manual
    }
}
