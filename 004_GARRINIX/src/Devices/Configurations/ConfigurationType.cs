using GARRINIX.Devices.Hemisphere;

namespace GARRINIX.Devices.Configurations
{
    /// <summary>
    /// Configuration keys shared by receiver types. Where a Hemisphere key means the same
    /// setting, the value is that key.
    /// </summary>
    public enum ConfigurationType
    {
        /// <summary>
        /// Key for the environment (dynamic platform) configuration
        /// </summary>
        Environment = HemisphereConfigurations.Environment,
        /// <summary>
        /// Key for the minimum satellite elevation angle configuration
        /// </summary>
        Position = HemisphereConfigurations.Mask,
        /// <summary>
        /// Key for the reset receiver option
        /// </summary>
        ResetReceiver = HemisphereConfigurations.ResetReceiver,
        /// <summary>
        /// Key for the receiver battery report rate
        /// </summary>
        BatteryCharger = HemisphereConfigurations.BatteryReport,
        /// <summary>
        /// Key for the GNSS constellation configuration
        /// </summary>
        Gnss = 17
    }
}
