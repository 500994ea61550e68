/*
 * Transfers the NTRIP direct-IP host name and port between a configuration profile and the setting
 * store; after saving, the current receiver's NTRIP configuration is refreshed from the store so
 * it reloads the new address.
 */
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;

namespace Geode.Core.ViewModel.Profiles.Converters.NtripCredentials
{
    public class NtripDirectIpProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;
        private readonly ISettingStore _settingStore;

        public NtripDirectIpProfileConverter(IGnssReceiverHost receiverHost, ISettingStore settingStore)
        {
            _receiverHost = receiverHost;
            _settingStore = settingStore;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // Both host name and port are required; if either is null nothing is saved and no
            // refresh happens, so the stored pair is never half-updated.
            if (profile.NtripDirectIpHostName is null || profile.NtripDirectIpPort is null) return;

            _settingStore.Save("ntrip_directiphostname", profile.NtripDirectIpHostName);
            _settingStore.Save("ntrip_directipport", profile.NtripDirectIpPort);

            var ntripConfiguration =
                _receiverHost.Current.GetConfiguration(GARRINIX.Ntrip.NtripConfiguration.NtripConfigurationKey);
            ((IPersistableConfiguration)ntripConfiguration).OnRefresh(_settingStore);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            profile.NtripDirectIpHostName = _settingStore.Get("ntrip_directiphostname");
            // Unlike applying, loading has no null check; both profile fields are overwritten with
            // whatever the store holds.
            profile.NtripDirectIpPort = _settingStore.Get("ntrip_directipport");
        }
    }
}
