/*
 * Transfers the SBAS choice between a profile and the current receiver. The configuration is found
 * by scanning the Advanced group for a configuration that contains an SBAS pick list, and both
 * ApplyProfile and LoadIntoProfile go through GetSbasConfiguration. ApplyProfile selects the
 * matching item and saves. LoadIntoProfile refreshes and reads the selection back. IsCompatible
 * accepts every profile.
 */
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class SbasProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public SbasProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // A null SBAS value means the profile leaves the receiver's setting alone.
            if (profile.Sbas == null)
                return;

            var configuration = GetSbasConfiguration(_receiverHost.Current);
            var parameter = configuration.Parameters.OfType<EnumPickListConfigurationParameter<SBAS>>().First();
            // First throws if no available item equals the profile's value, so Save is not
            // reached.
            parameter.SelectedItem = parameter.AvailableItems.First(item => (SBAS)item.Item == profile.Sbas);

            configuration.Save(_receiverHost.Current);
        }

        /// <summary>
        /// Returns the first configuration in the Advanced group that has an SBAS pick list, or
        /// null when none does.
        /// </summary>
        private static GARRINIX.Devices.Configurations.ReceiverConfiguration? GetSbasConfiguration(IGnssReceiver receiver)
        {
            var group = receiver.GetConfigurationGroup(HemisphereConfigurationGroups.Advanced);
            foreach (var configuration in group.Configurations)
            {
                if (configuration.Parameters.OfType<EnumPickListConfigurationParameter<SBAS>>().Any())
                    return configuration;
            }

            return null;
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string? incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var configuration = GetSbasConfiguration(_receiverHost.Current);
            // Refresh before reading, so the selection comes from the receiver.
            configuration.Refresh(_receiverHost.Current);
            var parameter = configuration.Parameters.OfType<EnumPickListConfigurationParameter<SBAS>>().First();
            // An empty selection is recorded as SBAS.None, so this method never stores a null SBAS
            // in the profile.
            profile.Sbas = parameter.SelectedItem is null ? SBAS.None : (SBAS)parameter.SelectedItem.Item;
        }
    }
}
