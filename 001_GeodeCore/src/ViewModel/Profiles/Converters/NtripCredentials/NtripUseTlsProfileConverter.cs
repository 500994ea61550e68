/*
 * Stores the profile's NTRIP TLS/SSL flag in the setting store, refreshes the current receiver's
 * NTRIP configuration, and reads the flag back into profiles, accepting every profile as
 * compatible.
 */
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;

namespace Geode.Core.ViewModel.Profiles.Converters.NtripCredentials
{
    public class NtripUseTlsProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;
        private readonly ISettingStore _settingStore;

        public NtripUseTlsProfileConverter(IGnssReceiverHost receiverHost, ISettingStore settingStore)
        {
            _receiverHost = receiverHost;
            _settingStore = settingStore;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // Without a flag the profile leaves the stored TLS setting and the receiver
            // configuration untouched.
            if (profile.NtripUseTlsSsl is null) return;

            _settingStore.Save("ntrip_usetlsssl", profile.NtripUseTlsSsl);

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
            // An absent key loads as false, and only the exact string "true" counts as enabled.
            profile.NtripUseTlsSsl = _settingStore.Get("ntrip_usetlsssl")?.Equals("true") ?? false;
        }
    }
}
