/*
 * Copies the battery report rate between a configuration profile and the battery charger
 * configuration of the host's current receiver. ApplyProfile selects the parameter item whose
 * value equals the profile's rate and saves it to the receiver. LoadIntoProfile refreshes the
 * configuration and reads the selected item back into the profile. IsCompatible accepts every
 * profile.
 */
using Geode.Core.Model;
using Geode.Core.ViewModel.Profiles.Converters;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using System.Linq;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class BatteryReportRateProfileConverter : IProfileConverter
    {
        #region Fields

        /// <summary>
        /// Read through Current on every call, so each operation acts on whichever receiver the
        /// host holds at that moment.
        /// </summary>
        private readonly IGnssReceiverHost _receiverHost;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryReportRateProfileConverter"/> class.
        /// </summary>
        public BatteryReportRateProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // A profile with no stored rate leaves the receiver's setting as it is.
            if (!profile.BatteryReportRate.HasValue)
            {
                return;
            }

            var batteryReportConfiguration = _receiverHost.Current.GetConfiguration((int)ConfigurationType.BatteryCharger);
            // A receiver that returns no battery charger configuration is skipped without error.
            if (batteryReportConfiguration == null)
            {
                return;
            }

            // First throws if there is no report rate parameter or no item equals the profile's
            // rate, and the exception leaves before Save is reached.
            var batteryReportConfigurationReportRateParameter = batteryReportConfiguration.Parameters.OfType<BatteryReportRateParameter>().First();
            batteryReportConfigurationReportRateParameter.SelectedItem = batteryReportConfigurationReportRateParameter.AvailableItems.First(item => (BatteryReportRate)item.Item == profile.BatteryReportRate);
            batteryReportConfiguration.Save(_receiverHost.Current);
        }

        /// <inheritdoc />
        public bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        /// <inheritdoc />
        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var batteryReportConfiguration = _receiverHost.Current.GetConfiguration((int)ConfigurationType.BatteryCharger);
            if (batteryReportConfiguration == null)
            {
                return;
            }

            // Refreshing from the current receiver first means the rate is read after an update
            // rather than from values the configuration object last held.
            batteryReportConfiguration.Refresh(_receiverHost.Current);

            var batteryReportConfigurationReportRateParameter = batteryReportConfiguration.Parameters.OfType<BatteryReportRateParameter>().First();
            // An unselected parameter is recorded as Disabled, so a loaded profile always gets a
            // value here.
            profile.BatteryReportRate = batteryReportConfigurationReportRateParameter.SelectedItem == null
                ? BatteryReportRate.Disabled
                : (BatteryReportRate)batteryReportConfigurationReportRateParameter.SelectedItem.Item;
        }
        
        #endregion
    }
}
