using System;

namespace GARRINIX.Positioning
{
    /// <summary>
    /// Provides event data for the NavigationInfoChanged event.
    /// </summary>
    public class NavigationInfoChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationInfoChangedEventArgs" /> class.
        /// </summary>
        /// <param name="navigationInfo">The navigation information.</param>
        public NavigationInfoChangedEventArgs(NavigationInfo navigationInfo)
        {
            // Fixed at construction. Handlers receive the same NavigationInfo instance, whose
            // settable members can still change.
            NavigationInfo = navigationInfo;
        }

        /// <summary>
        /// Gets the navigation information.
        /// </summary>
        public NavigationInfo NavigationInfo { get; private set; }
    }
}
