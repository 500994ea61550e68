/*
 * Describes an on/off configuration parameter with a display name, a checked state and the texts
 * shown for each state, which default to "ON" and "OFF". An optional HasChangesOverride holds a
 * nullable flag. The generic subclass adds a typed ID so callers can tell otherwise similar
 * checkboxes apart.
 */
namespace GARRINIX.Devices.Configurations
{
    public class CheckboxConfigurationParameter : ConfigurationParameter
    {
        public CheckboxConfigurationParameter(ReceiverConfiguration parent, string displayName = null, bool isChecked = false, string checkedName = "ON", string uncheckedName = "OFF", bool? hasChangesOverride = null) : base(parent, ConfigurationParameterType.CheckBox)
        {
            DisplayName = displayName;
            IsChecked = isChecked;
            CheckedText = checkedName;
            UncheckedText = uncheckedName;
            HasChangesOverride = hasChangesOverride;
        }

        public string CheckedText { get; set; }

        public string UncheckedText { get; set; }

        public bool IsChecked { get; set; }

        /// <summary>
        /// Null unless a caller passes a value. The generic constructor never forwards one, so it
        /// stays null there.
        /// </summary>
        public bool? HasChangesOverride { get; set; }
    }

    /// <summary>
    /// The constructor forwards every argument except hasChangesOverride.
    /// </summary>
    public class CheckboxConfigurationParameter<T> : CheckboxConfigurationParameter
    {
        public T ID { get; private set; }

        public CheckboxConfigurationParameter(ReceiverConfiguration parent, T id, string displayName = null, bool isChecked = false, string checkedName = "ON", string uncheckedName = "OFF") : base(parent, displayName, isChecked, checkedName, uncheckedName)
        {
            ID = id;
        }
    }
}
