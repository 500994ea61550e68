/*
 * Transfers the receiver's correction-source choice between a profile and the current receiver,
 * and decides whether a profile can be applied. The configuration is not looked up by a fixed key:
 * GetCorrectionSourceConfiguration scans the Advanced group for a configuration holding a
 * CorrectionOption pick list, and all three public methods use it. When a receiver has no such
 * configuration, ApplyProfile and LoadIntoProfile do nothing, and IsCompatible rejects any profile
 * that sets a source.
 */
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class CorrectionSourceProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public CorrectionSourceProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            if (profile.CorrectionSource is null)
                return;

            var configuration = GetCorrectionSourceConfiguration(_receiverHost.Current);
            if (configuration is null)
                return;

            var parameter = configuration.Parameters.OfType<EnumPickListConfigurationParameter<CorrectionOption>>().First();
            parameter.SelectedItem = parameter.AvailableItems.First(item => (CorrectionOption)item.Item == profile.CorrectionSource);

            configuration.Save(_receiverHost.Current);
        }

        /// <summary>
        /// Returns the first configuration in the Advanced group that has a CorrectionOption pick
        /// list, or null when none does.
        /// </summary>
        private static GARRINIX.Devices.Configurations.ReceiverConfiguration? GetCorrectionSourceConfiguration(IGnssReceiver receiver)
        {
            var group = receiver.GetConfigurationGroup(HemisphereConfigurationGroups.Advanced);
            foreach (var configuration in group.Configurations)
            {
                if (configuration.Parameters.OfType<EnumPickListConfigurationParameter<CorrectionOption>>().Any())
                    return configuration;
            }

            return null;
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string? incompatibleReason)
        {
            // receiver is null when the current receiver is not a HemisphereReceiver, and the
            // subscription check below is then skipped.
            var receiver = _receiverHost.Current as HemisphereReceiver;
            var hasConfiguration = GetCorrectionSourceConfiguration(_receiverHost.Current) is not null;

            // A profile with no correction source stays compatible even when the receiver lacks
            // the configuration.
            if (!hasConfiguration && profile.CorrectionSource is not null)
            {
                incompatibleReason = "This profile requires a GNS3 device.";
                return false;
            }

            // Reaching this point with ATLAS means the configuration exists, so the only remaining
            // condition is an active ATLAS subscription on a Hemisphere receiver.
            if (profile.CorrectionSource == CorrectionOption.ATLAS)
            {
                if (receiver is not null && !receiver.ActiveSubscription.IsAtlasSubscriptionActive)
                {
                    incompatibleReason = "This profile requires an ATLAS subscription.";
                    return false;
                }
            }

            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var configuration = GetCorrectionSourceConfiguration(_receiverHost.Current);
            if (configuration is null)
                return;

            // Refresh first, so the profile gets the receiver's current choice and not a cached
            // one.
            configuration.Refresh(_receiverHost.Current);

            var parameter = configuration.Parameters.OfType<EnumPickListConfigurationParameter<CorrectionOption>>().First();
            // An empty selection is stored as CorrectionOption.None, so the profile holds a
            // non-null source whenever the configuration exists.
            profile.CorrectionSource = parameter.SelectedItem is null ? CorrectionOption.None : (CorrectionOption)parameter.SelectedItem.Item;
        }
    }
}
