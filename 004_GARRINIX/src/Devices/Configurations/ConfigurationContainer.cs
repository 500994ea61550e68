/*
 * Holds every receiver configuration in a tree of numbered groups, rooted at the fixed key
 * RootGroup. Groups must be registered first, under an existing parent or the root. Configurations
 * are then registered into a group. Two maps stay in step: one from group key to group, and one
 * from each configuration to the group that lists it. Register and RemoveConfiguration update both
 * maps together. Save walks every registered configuration and lets the persistable ones write to
 * a setting store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVEREN.Common.Logging;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Configurations
{
    public class ConfigurationContainer : IConfigurationManager
    {
        private readonly ILogger _logger;
        public const int RootGroup = -1;
        /// <summary>
        /// The root exists from construction on and is added to _groups in the constructor, so
        /// RootGroup is always a valid parent and target.
        /// </summary>
        private readonly ConfigurationGroup _root = new ConfigurationGroup(RootGroup, Resources.Configurations, 0);
        /// <summary>
        /// Keyed by the configuration itself, so duplicate detection in Register uses
        /// ReceiverConfiguration's own equality. HasConfiguration and GetConfiguration scan the
        /// keys by Key instead.
        /// </summary>
        private readonly Dictionary<ReceiverConfiguration, ConfigurationGroup> _configurations = new Dictionary<ReceiverConfiguration, ConfigurationGroup>();
        private readonly Dictionary<int, ConfigurationGroup> _groups = new Dictionary<int, ConfigurationGroup>();

        public ConfigurationContainer(ILogger logger)
        {
            _logger = logger;
            _groups.Add(RootGroup, _root);
        }

        /// <summary>
        /// Registering an existing key renames it and changes its sort order only. parentKey is
        /// ignored then, so a group is never moved. Adding under an unregistered parentKey throws
        /// KeyNotFoundException from the indexer, but only after the new group is already stored in
        /// _groups.
        /// </summary>
        public void RegisterConfigurationGroup(int groupKey, string displayName, int parentKey = RootGroup, int sortOrder = 0)
        {
            if (_groups.ContainsKey(groupKey))
            {
                _logger.DebugFormatted("Configuration group {0} existed previously. Updating with name {1}", groupKey, displayName);
                var group = _groups[groupKey];
                group.DisplayName = displayName;
                group.SortOrder = sortOrder;
                return;
            }
            var configGroup = new ConfigurationGroup(groupKey, displayName, sortOrder);
            _groups.Add(groupKey, configGroup);
            if (parentKey == RootGroup)
            {
                _root.Children.Add(configGroup);
            }
            else
            {
                _groups[parentKey].Children.Add(configGroup);
            }
        }

        public bool HasConfigurationGroup(int groupKey)
        {
            return _groups.ContainsKey(groupKey);
        }

        public ConfigurationGroup Configurations
        {
            get { return _root; }
        }

        /// <summary>
        /// Counts configurations, not groups.
        /// </summary>
        public int TotalConfigurations
        {
            get { return _configurations.Count; }
        }

        /// <summary>
        /// A linear scan over the registered configurations that compares each Key to the argument.
        /// </summary>
        public bool HasConfiguration(int configurationKey)
        {
            return _configurations.Keys.Any(item => item.Key == configurationKey);
        }

        /// <summary>
        /// Throws before any change when the group is unknown, so both maps are left untouched.
        /// </summary>
        public void Register(ReceiverConfiguration configuration, int groupKey)
        {
            if (!_groups.ContainsKey(groupKey))
            {
                throw new InvalidOperationException(string.Format("Configuration {0} cannot be registered because group {1} was not registered previously", configuration, groupKey));
            }

            // A duplicate is removed from the group it was registered in and from the map, then added again.
            if (_configurations.ContainsKey(configuration))
            {
                var preExistingConfig = _configurations.Keys.FirstOrDefault(config => config.Key == configuration.Key);
                _logger.WarnFormatted("Configuration {0} already existed in the container previously.  Removing previous {1} and re-adding {0}.", configuration, preExistingConfig);
                // Finds the old group by scanning _groups for the stored value. ConfigurationGroup
                // equality compares GroupKey only, so this finds the old group's key.
                var previousGroupKey = _groups.First(entry => entry.Value == _configurations[configuration]).Key;
                RemoveConfiguration(configuration, previousGroupKey);
            }

            var group = _groups[groupKey];
            _configurations.Add(configuration, group);

            group.Configurations.Add(configuration);
        }

        /// <summary>
        /// Returns true only if the configuration was in the map. A missing group or a missing
        /// entry in the group's list is only logged, and map removal still runs.
        /// </summary>
        public bool RemoveConfiguration(ReceiverConfiguration configuration, int groupKey)
        {
            if (_groups.ContainsKey(groupKey))
            {
                var group = _groups[groupKey];
                if (!group.Configurations.Remove(configuration))
                {
                    _logger.WarnFormatted("Configuration {0} did not exist in the group {1}", configuration, group);
                }
            }
            else
            {
                _logger.WarnFormatted("Configuration group {0} did not exist to remove configuration {1} from", groupKey, configuration);
            }
            //Double check it's always removed from configurations
            if (!_configurations.Remove(configuration))
            {
                _logger.WarnFormatted("Configuration {0} was not registered previously and cannot be removed", configuration);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns this instance, so the extension methods reach the container through any
        /// IConfigurationManager.
        /// </summary>
        public ConfigurationContainer Container
        {
            get { return this; }
        }

        /// <summary>
        /// Configurations that do not implement IPersistableConfiguration are skipped. The order
        /// follows the dictionary's enumeration.
        /// </summary>
        public void Save(ISettingStore settingStore)
        {
            foreach (var config in _configurations.Keys)
            {
                var persistable = config as IPersistableConfiguration;
                if (persistable != null)
                {
                    persistable.OnPersistData(settingStore);
                }
            }
        }

        /// <summary>
        /// Returns null when no registered configuration has this Key.
        /// </summary>
        public ReceiverConfiguration GetConfiguration(int key)
        {
            return _configurations.Keys.FirstOrDefault(config => config.Key == key);
        }

        /// <summary>
        /// Unlike GetConfiguration, a missing key throws InvalidOperationException from First
        /// instead of returning null.
        /// </summary>
        public ConfigurationGroup GetConfigurationGroup(int key)
        {
            return _groups.First(k => k.Key == key).Value;
        }
    }
}
