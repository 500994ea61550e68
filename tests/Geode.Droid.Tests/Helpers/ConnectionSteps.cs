using System.Linq;
using Android.App;
using GARRINIX.Tests.Helpers;
using Xunit;

namespace Geode.Droid.Tests.Helpers
{
    /// <summary>
    /// Test helper: connecting and disconnecting the paired Geode with the toolbar's button, and
    /// waiting, as a user does, until the app is done: its progress dialog closed and, connected,
    /// the Geode's receiver found anew (DroidApp.ConnectGeode returns once the link is up).
    /// </summary>
    public static class ConnectionSteps
    {
        public static void ConnectGeodeAndWait(this DroidApp app)
        {
            var shown = app.OnMain(() => Dialog.Shown.ToList());
            app.ConnectGeode();
            Assert.True(Poll.Until(() => app.ReceiverHost.Current.IsEnabled && app.OnMain(() => !Dialog.Shown.Except(shown).Any()), 15000),
                "The Geode's receiver was not found");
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
