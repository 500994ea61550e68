using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Nmea;
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    /// <summary>
    /// Maps a set of talkers onto the receiver's talker checkboxes in configuration 9 (GP and GN);
    /// on load the set holds the checked talkers.
    /// </summary>
    public class NmeaTalkersProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public NmeaTalkersProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            if (profile.EnabledNmeaTalkers is null)
                return;

            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.NmeaTalker);

            var nmeaTalkerParameters = configuration.Parameters.OfType<NmeaTalkerParameter>().ToList();
            // Receivers without a talker parameter are skipped without saving.
            if (nmeaTalkerParameters.Count == 0)
                return;

            // The receiver offers one checkbox per talker (GP, GN). Every talker the profile does
            // not list is unchecked, so the receiver ends up with exactly the profile's talkers.
            foreach (var nmeaTalkerParameter in nmeaTalkerParameters)
            {
                nmeaTalkerParameter.IsChecked = profile.EnabledNmeaTalkers.Contains(nmeaTalkerParameter.Value);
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
            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.NmeaTalker);
            configuration.Refresh(_receiverHost.Current);

            // Only checked talkers are stored; a missing parameter gives an empty set.
            profile.EnabledNmeaTalkers = new HashSet<NmeaTalker>(configuration.Parameters
                .OfType<NmeaTalkerParameter>()
                .Where(checkbox => checkbox.IsChecked)
                .Select(checkbox => checkbox.Value));
        }
    }
}
