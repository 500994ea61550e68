/*
 * A node in the configuration tree: a key, a display name, a sort order, child groups and the
 * configurations listed directly under it. Two groups count as equal when they have the same
 * runtime type and the same GroupKey, whatever their names or contents. The container relies on
 * this when it looks a group up by value.
 */
using System.Collections.Generic;

namespace GARRINIX.Devices.Configurations
{
    public class ConfigurationGroup
    {
        /// <summary>
        /// Callers outside the assembly cannot create groups, so they go through
        /// ConfigurationContainer.RegisterConfigurationGroup, which keeps the key-to-group map in
        /// step.
        /// </summary>
        protected internal ConfigurationGroup(int key, string displayName, int sortOrder)
        {
            GroupKey = key;
            DisplayName = displayName;
            SortOrder = sortOrder;
            Children = new List<ConfigurationGroup>();
            Configurations = new List<ReceiverConfiguration>();
        }

        public string DisplayName { get; set; }

        public int GroupKey { get; private set; }

        public IList<ConfigurationGroup> Children { get; private set; }

        public IList<ReceiverConfiguration> Configurations { get; private set; }

        public int SortOrder { get; protected internal set; }

        protected bool Equals(ConfigurationGroup other)
        {
            return GroupKey == other.GroupKey;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // A subclass instance with the same key is not equal to a base instance, because the
            // runtime types must match exactly.
            if (obj.GetType() != GetType()) return false;
            return Equals((ConfigurationGroup) obj);
        }

        public override int GetHashCode()
        {
            // Hashes by key only, matching Equals, so renaming a group does not change its hash.
            return GroupKey;
        }

        public override string ToString()
        {
            return string.Format("GroupKey: {0}, DisplayName: {1}", GroupKey, DisplayName);
        }
    }
}
