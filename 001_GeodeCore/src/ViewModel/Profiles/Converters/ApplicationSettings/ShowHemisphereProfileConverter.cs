/*
 * Copies the hemisphere display flag between a configuration profile and the GNSS settings in
 * AppSettings; every profile is accepted as compatible, and applying writes only when the profile
 * carries a value.
 */
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ApplicationSettings
{
    public class ShowHemisphereProfileConverter : IProfileConverter
    {
        private readonly AppSettings _appSettings;

        public ShowHemisphereProfileConverter(AppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // Null means the profile omits this flag, leaving the current setting unchanged.
            if (profile.ApplicationShowHemisphere is null) return;
            _appSettings.GnssSettings.ShowHemisphere = profile.ApplicationShowHemisphere.Value;
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            profile.ApplicationShowHemisphere = _appSettings.GnssSettings.ShowHemisphere;
        }
    }
}
