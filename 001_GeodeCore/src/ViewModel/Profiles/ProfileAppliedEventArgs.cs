namespace Geode.Core.ViewModel.Profiles
{
    /// <summary>
    /// Event data for an applied profile.
    /// </summary>
    public class ProfileAppliedEventArgs : AsyncEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileAppliedEventArgs"/> class.
        /// </summary>
        /// <param name="appliedInManageProfilesView">
        /// Whether the profile was applied while the manage profiles view was shown.
        /// </param>
        public ProfileAppliedEventArgs(bool appliedInManageProfilesView)
        {
            AppliedInManageProfilesView = appliedInManageProfilesView;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the profile was applied in the manage profiles view.
        /// </summary>
        public bool AppliedInManageProfilesView { get; }

        #endregion
    }
}
