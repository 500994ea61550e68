/*
 * Transfers NTRIP caster credentials between a configuration profile and the setting store under
 * fixed ntrip_ keys. Applying writes all six values and then has the current receiver's NTRIP
 * configuration refresh from the store, so it reloads the new values. Loading reads the same keys
 * back into the profile.
 */
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;

namespace Geode.Core.ViewModel.Profiles.Converters.NtripCredentials
{
    public class NtripConfigurationProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;
        private readonly ISettingStore _settingStore;

        public NtripConfigurationProfileConverter(IGnssReceiverHost receiverHost, ISettingStore settingStore)
        {
            _receiverHost = receiverHost;
            _settingStore = settingStore;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // Caster, port, username and send-GGA must all be present; password and mount point
            // are not checked and are saved as they are, null included.
            if (profile.NtripCaster is null || profile.NtripPort is null || profile.NtripUsername is null ||
                profile.NtripSendGga is null) return;

            _settingStore.Save("ntrip_caster", profile.NtripCaster);
            _settingStore.Save("ntrip_port", profile.NtripPort);
            _settingStore.Save("ntrip_username", profile.NtripUsername);
            _settingStore.Save("ntrip_password", profile.NtripPassword);
            _settingStore.Save("ntrip_gga", profile.NtripSendGga);
            _settingStore.Save("ntrip_mountpoint", profile.NtripMountPoint);

            // The refresh comes only after every key is saved, so the configuration reads the
            // complete new set.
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
            profile.NtripCaster = _settingStore.Get("ntrip_caster");
            profile.NtripPort = _settingStore.Get("ntrip_port");
            profile.NtripUsername = _settingStore.Get("ntrip_username");
            profile.NtripPassword = _settingStore.Get("ntrip_password");
            // A missing gga key defaults to true; any stored value other than exactly "true" gives
            // false.
            profile.NtripSendGga = _settingStore.Get("ntrip_gga")?.Equals("true") ?? true;
            profile.NtripMountPoint = _settingStore.Get("ntrip_mountpoint");
        }
    }
}
