/*
 * Copies the receiver's baud-rate setting between a configuration profile and the current
 * receiver. ApplyProfile selects the profile's rate in the receiver's pick list and saves it.
 * LoadIntoProfile refreshes the pick list from the receiver and stores its selection in the
 * profile. IsCompatible accepts every profile, and both transfer methods look up the configuration
 * on the host's Current receiver at each call.
 */
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class BaudRateProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public BaudRateProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // A null rate and BaudRate.Unspecified both mean the profile leaves the rate alone, so
            // nothing is sent to the receiver.
            if (profile.BaudRate is null or BaudRate.Unspecified)
                return;

            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.BaudRate);
            if (configuration is null)
                return;

            var parameter = configuration.Parameters.OfType<EnumPickListConfigurationParameter<BaudRate>>().First();
            // First throws if no available item equals the profile's rate, and then Save is not
            // reached.
            parameter.SelectedItem = parameter.AvailableItems.First(item => (BaudRate)item.Item == profile.BaudRate);

            configuration.Save(_receiverHost.Current);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string? incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.BaudRate);
            if (configuration is null)
                return;

            // Refresh runs first, so the selection read below reflects the receiver.
            configuration.Refresh(_receiverHost.Current);

            var parameter = configuration.Parameters.OfType<EnumPickListConfigurationParameter<BaudRate>>().First();
            // When nothing is selected, the profile records B19200.
            profile.BaudRate = parameter.SelectedItem is null ? BaudRate.B19200 : (BaudRate)parameter.SelectedItem.Item;
        }
    }
}
