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
    /// Maps a set of talkers onto the receiver's single talker choice in configuration 9. On load
    /// the set is GP alone, GP plus QZ, or empty.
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

            // QZ takes priority over GP. For example, the set {GP, QZ} selects QZ. A set with
            // neither talker clears the selection.
            NmeaTalker? selectedTalker = null;
            if (profile.EnabledNmeaTalkers.Contains(NmeaTalker.QZ))
            {
                selectedTalker = NmeaTalker.QZ;
            }
            else if (profile.EnabledNmeaTalkers.Contains(NmeaTalker.GP))
            {
                selectedTalker = NmeaTalker.GP;
            }

            var configuration = _receiverHost.Current.GetConfiguration(9);

            var nmeaTalkerParameter = configuration.Parameters.OfType<NmeaTalkerParameter>().FirstOrDefault();
            // Receivers without a talker parameter are skipped without saving.
            if (nmeaTalkerParameter is null)
                return;

            // If the receiver does not offer the chosen talker, FirstOrDefault gives null and the
            // selection is cleared.
            nmeaTalkerParameter.SelectedItem = selectedTalker is not null
                ? nmeaTalkerParameter.AvailableItems.FirstOrDefault(i => (NmeaTalker)i.Item == selectedTalker)
                : null;

            configuration.Save(_receiverHost.Current);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string? incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var configuration = _receiverHost.Current.GetConfiguration(9);
            configuration.Refresh(_receiverHost.Current);

            var nmeaTalkerParameter = configuration.Parameters
                .OfType<NmeaTalkerParameter>()
                .FirstOrDefault();

            // A missing parameter or an empty selection both yield null here, and so an empty set.
            var selectedTalker = (NmeaTalker?)(nmeaTalkerParameter as PickListConfigurationParameter)?.SelectedItem?.Item;

            // QZ is stored as {GP, QZ} so that applying the set again picks QZ, and the round trip
            // is stable.
            profile.EnabledNmeaTalkers = selectedTalker switch
            {
                NmeaTalker.GP => new HashSet<NmeaTalker> { NmeaTalker.GP },
                NmeaTalker.QZ => new HashSet<NmeaTalker> { NmeaTalker.GP, NmeaTalker.QZ },
                _ => new HashSet<NmeaTalker>(),
            };
        }
    }
}
