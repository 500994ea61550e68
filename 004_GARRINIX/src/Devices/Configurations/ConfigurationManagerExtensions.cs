/*
 * Extension methods that forward group and configuration registration to the container behind any
 * IConfigurationManager. Group and configuration arguments default to the root group, so callers
 * can register or remove without naming a group.
 */
namespace GARRINIX.Devices.Configurations
{
    public static class ConfigurationManagerExtensions
    {
        public static void RegisterGroup(this IConfigurationManager manager, int groupKey, string displayName, int parentKey = ConfigurationContainer.RootGroup, int sortOrder = 0)
        {
            manager.Container.RegisterConfigurationGroup(groupKey, displayName, parentKey, sortOrder);
        }

        public static void Register(this IConfigurationManager manager, ReceiverConfiguration configuration, int groupKey = ConfigurationContainer.RootGroup)
        {
            manager.Container.Register(configuration, groupKey);
        }

        public static bool HasConfigurationGroup(this IConfigurationManager manager, int groupKey)
        {
            return manager.Container.HasConfigurationGroup(groupKey);
        }

        /// <summary>
        /// With the default root key, a configuration registered in another group is not found in
        /// the root's list, so only a warning is logged there. It is still removed from the
        /// container's map, and the call returns true.
        /// </summary>
        public static bool RemoveConfiguration(this IConfigurationManager manager, ReceiverConfiguration configuration, int groupKey = ConfigurationContainer.RootGroup)
        {
            return manager.Container.RemoveConfiguration(configuration, groupKey);
        }
    }
}
