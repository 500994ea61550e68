using System.Linq;
using Android.App;
using GARRINIX.Tests.Helpers;
using Xunit;

namespace Geode.Droid.Tests.Helpers
{
    /// <summary>
    /// Test helper: connecting and disconnecting the paired Geode with the toolbar's button, and
    /// waiting, as a user does, until the app's progress dialog has closed (DroidApp.ConnectGeode
    /// returns once the Geode is detected, which can be before): a dialog shown while it is open
    /// takes its place in the view host, which then closes it without dismissing its Android
    /// dialog, so it stays on screen.
    /// </summary>
    public static class ConnectionSteps
    {
        public static void ConnectGeodeAndWait(this DroidApp app)
        {
            var shown = app.OnMain(() => Dialog.Shown.ToList());
            app.ConnectGeode();
            Assert.True(Poll.Until(() => app.OnMain(() => !Dialog.Shown.Except(shown).Any()), 15000), "The connection's progress did not close");
        }

        public static void DisconnectGeode(this DroidApp app)
        {
            app.ConnectGeodeAndWait();
            var shown = app.OnMain(() => Dialog.Shown.ToList());
            app.TapConnectButton();
            Assert.True(Poll.Until(() => app.OnMain(() => !app.Main.ConfiguredDeviceInfo.IsConnected && !Dialog.Shown.Except(shown).Any()), 10000),
                "The Geode did not disconnect");
        }
    }
}
