/*
 * Integer keys for configuration groups; the main group uses minus one.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public static class HemisphereConfigurationGroups
    {
        public const int MainGroup = -1;
        public const int NmeaGroup = 1;
        public const int Advanced = 2;
        public const int Subscriptions = 3;

    }
}
