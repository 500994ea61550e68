/*
 * Exposes an enabled flag with a change event, and sets a device display name.
 */
using System;

namespace Geode.Droid.ViewModels
{
    public interface IMockLocationProvider
    {
        event EventHandler<EventArgs> IsEnabledChanged;
        bool IsEnabled { get; set; }
        void SetDeviceDisplayName(string name);
    }
}
