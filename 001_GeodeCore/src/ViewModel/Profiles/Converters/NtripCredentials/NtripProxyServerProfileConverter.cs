/*
 * Moves NTRIP proxy server settings (enabled flag, host name and port) between a configuration
 * profile and the setting store. After ApplyProfile saves them, the current receiver's NTRIP
 * configuration is refreshed from the store.
 */
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;

namespace Geode.Core.ViewModel.Profiles.Converters.NtripCredentials
{
    public class NtripProxyServerProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;
        private readonly ISettingStore _settingStore;

        public NtripProxyServerProfileConverter(IGnssReceiverHost receiverHost, ISettingStore settingStore)
        {
            _receiverHost = receiverHost;
            _settingStore = settingStore;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // All three values must be set; a partial proxy setup is ignored entirely, leaving
            // earlier stored values and the receiver configuration untouched.
            if (profile.NtripUseProxyServer is null || profile.NtripProxyServerName is null ||
                profile.NtripProxyServerPort is null) return;

            _settingStore.Save("ntrip_proxyenabled", profile.NtripUseProxyServer);
            _settingStore.Save("ntrip_proxyhostname", profile.NtripProxyServerName);
            _settingStore.Save("ntrip_proxyport", profile.NtripProxyServerPort);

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
            // A missing key reads as disabled; only the exact string "true" enables the proxy, so
            // "True" or "1" load as false.
            profile.NtripUseProxyServer = _settingStore.Get("ntrip_proxyenabled")?.Equals("true") ?? false;
            profile.NtripProxyServerName = _settingStore.Get("ntrip_proxyhostname");
            profile.NtripProxyServerPort = _settingStore.Get("ntrip_proxyport");
        }
    }
}
