/*
 * Saves and restores the NTRIP RTK protocol through the setting store. Applying a profile stores
 * the protocol and refreshes the current receiver's NTRIP configuration from the store, and
 * loading fills the profile only when a protocol has been stored.
 */
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Ntrip;

namespace Geode.Core.ViewModel.Profiles.Converters.NtripCredentials
{
    public class NtripRtkProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;
        private readonly ISettingStore _settingStore;

        public NtripRtkProfileConverter(IGnssReceiverHost receiverHost, ISettingStore settingStore)
        {
            _receiverHost = receiverHost;
            _settingStore = settingStore;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // With no protocol in the profile nothing is saved and no refresh happens.
            if (profile.NtripRtkProtocol is null) return;

            _settingStore.Save("ntrip_rtkprotocol", profile.NtripRtkProtocol);

            var ntripConfiguration =
                _receiverHost.Current.GetConfiguration(NtripConfiguration.NtripConfigurationKey);
            ((IPersistableConfiguration)ntripConfiguration).OnRefresh(_settingStore);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            // Checks the raw value first; when the key was never saved the typed read is skipped
            // and the profile's existing protocol is left as it was.
            if (_settingStore.Get("ntrip_rtkprotocol") != null)
            {
                var protocol = _settingStore.Get<RtkProtocol>("ntrip_rtkprotocol");
                profile.NtripRtkProtocol = protocol;
            }
        }
    }
}
