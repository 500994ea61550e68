using GARRINIX.Devices.Hemisphere;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Keys of u-blox configurations that have no <see cref="Configurations.ConfigurationType"/>.
    /// </summary>
    public static class ConfigurationParameterTypes
    {
        /// <summary>
        /// Key for the NMEA messages output on the active port
        /// </summary>
        public const int UbloxActiveProtocol = 18;
        /// <summary>
        /// Key for the NMEA Talker Identifier configuration
        /// </summary>
        public const int NmeaTalkerId = HemisphereConfigurations.NmeaTalker;
    }
}
