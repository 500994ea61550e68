// Part of the plain stand-in for Android, which can't be had here: the device's Android version. The stand-in
// plays Android 13 (Tiramisu).
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    /// <summary>
    /// Android API levels.
    /// </summary>
    public enum BuildVersionCodes
    {
        JellyBean = 16,
        O = 26,
        Q = 29,
        S = 31,
        Tiramisu = 33
    }
}
