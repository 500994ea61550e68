namespace GARRINIX.Devices.Hemisphere
{
    /// <summary>
    /// Keys of Hemisphere configurations not in <see cref="HemisphereConfigurations"/>.
    /// </summary>
    public static class ConfigurationPriority
    {
        /// <summary>
        /// Key for the correction source configuration
        /// </summary>
        public const int CorrectionSource = 16;
    }
}
