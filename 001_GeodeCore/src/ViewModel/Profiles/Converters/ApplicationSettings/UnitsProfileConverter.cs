/*
 * Copies the current units between AppSettings and a configuration profile in both directions, and
 * accepts every profile as compatible.
 */
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ApplicationSettings
{
    public class UnitsProfileConverter : IProfileConverter
    {
        private readonly AppSettings _appSettings;

        public UnitsProfileConverter(AppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // Skips profiles without a units value, so applying them keeps the units already set.
            if (profile.ApplicationUnits is null) return;
            _appSettings.CurrentUnits = profile.ApplicationUnits.Value;
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            // Always writes a value, so a profile saved here carries these units when it is later
            // applied.
            profile.ApplicationUnits = _appSettings.CurrentUnits;
        }
    }
}
