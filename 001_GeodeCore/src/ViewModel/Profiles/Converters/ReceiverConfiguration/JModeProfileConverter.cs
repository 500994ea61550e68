/*
 * Transfers the set of enabled J modes between a profile and the receiver's Mode configuration,
 * where each mode is a checkbox parameter. ApplyProfile sets the check on every JModeParameter
 * from membership in the profile set and then saves. LoadIntoProfile refreshes and collects the
 * checked values into a new set. IsCompatible accepts every profile.
 */
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class JModeProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public JModeProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // A null set leaves the receiver untouched, while an empty set unchecks every mode.
            if (profile.EnabledJModes is null)
                return;

            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.Mode);

            foreach (var parameter in configuration.Parameters.OfType<JModeParameter>())
            {
                // Modes missing from the profile set are unchecked, so the receiver ends with
                // exactly the listed modes it offers. Listed values with no matching parameter are
                // ignored.
                parameter.IsChecked = profile.EnabledJModes.Contains(parameter.Value);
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
            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.Mode);
            configuration.Refresh(_receiverHost.Current);

            var enabledMessages = configuration.Parameters
                .OfType<JModeParameter>()
                .Where(checkbox => checkbox.IsChecked)
                .Select(checkbox => checkbox.Value);

            // The new set replaces any earlier one, and it is empty rather than null when no box
            // is checked.
            profile.EnabledJModes = new HashSet<JMode>(enabledMessages);
        }
    }
}
