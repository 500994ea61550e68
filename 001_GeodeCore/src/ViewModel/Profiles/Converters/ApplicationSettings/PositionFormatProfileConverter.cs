/*
 * Moves the GNSS position format between the shared AppSettings and a configuration profile.
 * LoadIntoProfile parses the stored format string into the profile, and ApplyProfile turns the
 * profile's value back into a string and writes it.
 */
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ApplicationSettings
{
    public class PositionFormatProfileConverter : IProfileConverter
    {
        private readonly AppSettings _appSettings;

        public PositionFormatProfileConverter(AppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // A null format means the profile does not set one, so the current setting is kept.
            if (profile.ApplicationPositionFormat is null) return;

            _appSettings.GnssSettings.PositionStringFormat =
                PositionFormat.ToPositionFormatString(profile.ApplicationPositionFormat.Value);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            profile.ApplicationPositionFormat = PositionFormat.FromString(_appSettings.GnssSettings.PositionStringFormat);
        }
    }
}
