/*
 * Reads and writes the receiver update rate for configuration profiles through the current
 * receiver's update-rate configuration and the first enum pick-list parameter on it. ApplyProfile
 * selects the matching rate and saves it to the receiver, and LoadIntoProfile refreshes from the
 * receiver before reading the selection. IsCompatible rejects a rate above a Hemisphere
 * subscription's maximum.
 */
using System.Linq;
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class UpdateRateProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public UpdateRateProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // Null or Zero both mean there is no rate to apply; the same test in IsCompatible
            // treats such profiles as compatible.
            if (profile.UpdateRate is null or ReceiverUpdateRates.Zero) return;

            var configuration = _receiverHost.Current.GetConfiguration(
                HemisphereConfigurations.UpdateRate);
            var updateRateParameter = configuration.Parameters
                .OfType<EnumPickListConfigurationParameter<ReceiverUpdateRates>>().First();

            // First throws if no available item matches the profile's rate.
            updateRateParameter.SelectedItem = updateRateParameter.AvailableItems.First(
                item => (ReceiverUpdateRates)item.Item == profile.UpdateRate);
            configuration.Save(_receiverHost.Current);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason)
        {
            if (profile.UpdateRate is null or ReceiverUpdateRates.Zero)
            {
                incompatibleReason = null;
                return true;
            }

            // Only a Hemisphere receiver with an active subscription is checked; any other
            // receiver accepts any rate.
            if (_receiverHost.Current is HemisphereReceiver hmgReceiver &&
                hmgReceiver.ActiveSubscription is { } hmgSubscription)
            {
                var maxSubscriptionUpdateRate = hmgSubscription.GetMaxUpdateRate(hmgReceiver).ToHz();
                var profileUpdateRate = profile.UpdateRate.Value.ToHz();
                // Rates are compared in Hz; for example, a 20 Hz profile against a 10 Hz
                // subscription maximum is rejected.
                if (profileUpdateRate > maxSubscriptionUpdateRate)
                {
                    incompatibleReason =
                        $"This profile requires a subscription with an update rate of at least {profileUpdateRate}hz.";
                    return false;
                }
            }

            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var configuration = _receiverHost.Current.GetConfiguration(
                HemisphereConfigurations.UpdateRate);
            // Refresh reads the value from the receiver, so the profile gets the receiver's
            // current rate and not what the configuration held before.
            configuration.Refresh(_receiverHost.Current);
            var updateRateParameter = configuration.Parameters
                .OfType<EnumPickListConfigurationParameter<ReceiverUpdateRates>>().First();

            // With nothing selected, the profile records ReceiverUpdateRates.One.
            profile.UpdateRate = updateRateParameter.SelectedItem is null
                ? ReceiverUpdateRates.One
                : (ReceiverUpdateRates)updateRateParameter.SelectedItem.Item;
        }
    }
}
