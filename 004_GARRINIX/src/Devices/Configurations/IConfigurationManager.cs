/*
 * Gives access to configuration container and groups, looking up a single configuration or group
 * by integer key.
 */
namespace GARRINIX.Devices.Configurations
{
    public interface IConfigurationManager
    {
        ConfigurationContainer Container { get; }

        ConfigurationGroup Configurations { get; }

        ReceiverConfiguration GetConfiguration(int key);

        ConfigurationGroup GetConfigurationGroup(int key);

        int TotalConfigurations { get; }
    }
}
