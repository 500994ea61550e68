/*
 * Transfers the set of enabled NMEA sentences between a profile and the receiver's NmeaStrings
 * configuration, which offers one checkbox parameter per sentence. ApplyProfile checks exactly the
 * sentences in the profile set and saves. LoadIntoProfile refreshes and gathers the checked
 * sentences into a new set. IsCompatible accepts every profile.
 */
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class NmeaStringsProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public NmeaStringsProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // A null set leaves the receiver untouched, whereas an empty set turns every sentence
            // off.
            if (profile.EnabledNmeaStrings is null)
                return;

            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.NmeaStrings);

            foreach (var parameter in configuration.Parameters.OfType<HemisphereNmeaSentenceParameter>())
            {
                // For example, a set holding one sentence leaves that checkbox checked and every
                // other one unchecked. Listed sentences with no parameter on the receiver are
                // ignored.
                parameter.IsChecked = profile.EnabledNmeaStrings.Contains(parameter.Message);
            }

            configuration.Save(_receiverHost.Current);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string? incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.NmeaStrings);
            // Refresh first, so the checkbox states match the receiver.
            configuration.Refresh(_receiverHost.Current);

            var enabledMessages = configuration.Parameters
                .OfType<HemisphereNmeaSentenceParameter>()
                .Where(checkbox => checkbox.IsChecked)
                .Select(checkbox => checkbox.Message);

            // The new set replaces the old one and is empty, not null, when nothing is checked.
            profile.EnabledNmeaStrings = new HashSet<HemisphereNmeaSentences>(enabledMessages);
        }
    }
}
