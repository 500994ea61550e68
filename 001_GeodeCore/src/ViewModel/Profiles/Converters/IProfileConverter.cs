using Geode.Core.Model;
using SELVEREN.Common.Logging;

namespace Geode.Core.ViewModel.Profiles.Converters
{
    /// <summary>
    /// Implementations move a saved profile to and from a receiver. Call IsCompatible first and
    /// only apply or load when it returns true, so an incompatible profile is never pushed to the
    /// receiver.
    /// </summary>
    public interface IProfileConverter
    {
        /// <summary>
        /// Tests if the profile is compatible with the converter.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="incompatibleReason"></param>
        /// <returns>Returns true if the profile is compatible.  If false, <paramref name="incompatibleReason"/> is set with the reason
        /// why the profile is incompatible.</returns>
        bool IsCompatible(ConfigurationProfileModel profile, out string incompatibleReason);

        /// <summary>
        /// Apply the profile to the receiver
        /// </summary>
        /// <param name="profile"></param>
        void ApplyProfile(ConfigurationProfileModel profile);

        /// <summary>
        /// Loads the receiver into the profile
        /// </summary>
        /// <param name="profile"></param>
        void LoadIntoProfile(ConfigurationProfileModel profile);
    }
}
