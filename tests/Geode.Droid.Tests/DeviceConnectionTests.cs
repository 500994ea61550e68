/*
 * Tests the device connection screens through the one app the DroidApp fixture starts for the
 * whole collection, so the configured device and connection carry from one test to the next. Each
 * test starts from the home screen, drives the app with the fixture's helpers, and polls the
 * toolbar, dialogs and notifications on the main thread until they show the expected state.
 * ConnectGeode chooses and connects the paired Geode whatever an earlier test left configured, so
 * tests that pick another Geode need not undo it.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using GARRINIX.Tests.Helpers;
using Geode.Core.ViewModel;
using Geode.Core.ViewModel.Messaging;
using Geode.Droid.Tests.Helpers;
using Xunit;

using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// Device setup and connection: the setup screen lists the Geodes discovery finds and sets up
    /// the one chosen, and from the home menu changes the configured Geode; the toolbar's connect
    /// button connects it (its name, the connected icon, the battery and the correction source)
    /// and disconnects it; the connection's notification stops it; a lost link is reported; a Geode
    /// that does not answer fails to connect.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class DeviceConnectionTests
    {
        private readonly DroidApp _app;

        public DeviceConnectionTests(DroidApp app)
        {
            _app = app;
            // Whatever screen the previous test left open, each test begins at home.
            _app.GoHome();
        }

        /// <summary>
        /// Reads views of the activity, so every caller runs it inside OnMain.
        /// </summary>
        private T ToolbarView<T>(int id) where T : View => _app.Activity.FindViewById<T>(id);

        /// <summary>
        /// Gets the notification the connection's foreground service posts, or null.
        /// </summary>
        private static Notification ConnectionNotification() =>
            NotificationManagerCompat.From(Application.Context).ActiveNotifications.Select(n => n.Notification)
                .FirstOrDefault(n => n.Extras.GetString(Notification.ExtraTitle) == "Geode Connect is Running");

        /// <summary>
        /// The drawable's resource name tells the state: "blue_connect" while disconnected,
        /// "green_connect" once connected.
        /// </summary>
        private string ConnectIcon => ToolbarView<ImageButton>(Resource.Id.connectedButton).Drawable.ResourceName;

        [Fact]
        public void Setup_ListsTheGeodes_AndTheOneChosenConnects_WithItsBatteryAndCorrectionSource()
        {
            var setup = _app.OpenDeviceSetup();
            var viewModel = (DeviceConnectionViewModel)setup.Message.GetViewModel();
            string[] listed = null;
            // The list is read only after discovery has ended and the number of rows equals the
            // view model's device count, so a half-filled list is never compared.
            Assert.True(Poll.Until(() => _app.OnMain(() => !viewModel.DiscoveringBluetooth &&
                (listed = _app.DeviceRows(setup).Select(r => r.IdView.Text).ToArray()).Length == viewModel.Devices.Count), 10000));
            // Sorted because the order of the rows is not asserted; the headset the fixture also
            // declares is expected to be absent.
            Assert.Equal(new[] { DroidApp.PairedGeode, DroidApp.UnpairedGeode, DroidApp.SilentGeode }, listed.OrderBy(n => n));

            _app.PickDevice(setup, DroidApp.PairedGeode);
            _app.OnMain(() =>
            {
                Assert.Equal(DroidApp.PairedGeode, ToolbarView<TextView>(Resource.Id.toolbarTitle).Text);
                Assert.Equal("blue_connect", ConnectIcon);
            });

            // Connecting may take up to 30 seconds; all four toolbar parts must show together
            // before the poll ends.
            _app.TapConnectButton();
            Assert.True(Poll.Until(() => _app.OnMain(() => ConnectIcon == "green_connect" &&
                ToolbarView<ImageView>(Resource.Id.batteryIconImageView).Visibility == ViewStates.Visible &&
                ToolbarView<TextView>(Resource.Id.batteryStatusText).Text == "85%" &&
                ToolbarView<TextView>(Resource.Id.correctionSourceText).Text == "SBAS"), 30000), "The toolbar did not show the connection");
            Assert.NotNull(_app.ReceiverHost.Current);
            Assert.Equal(ViewStates.Visible, _app.OnMain(() => ToolbarView<LinearLayout>(Resource.Id.correctionSourceStatusBarIcon).Visibility));
        }

        [Fact]
        public void DeviceSetupFromTheMenu_ShowsTheConfiguredGeode_AndTheOtherGeodeChosenIsConfigured()
        {
            // DisconnectGeode connects the paired Geode first, so it is the configured device and
            // OpenDeviceSetup takes the home menu path, whose message carries that device and is
            // not a first-time connection.
            _app.DisconnectGeode();

            var setup = _app.OpenDeviceSetup();
            var message = (DeviceConnectionScreenMessage)setup.Message;
            Assert.Equal(DroidApp.PairedGeode, message.Device.DeviceName);
            Assert.False(message.IsFirstTimeConnection);

            _app.PickDevice(setup, DroidApp.UnpairedGeode);
            Assert.Equal(DroidApp.UnpairedGeode, _app.OnMain(() => ToolbarView<TextView>(Resource.Id.toolbarTitle).Text));

            // The other tests expect the paired Geode.
            _app.ChooseDevice(DroidApp.PairedGeode);
        }

        [Fact]
        public void ConnectButton_DisconnectsTheGeode_AndConnectsItAgain()
        {
            _app.ConnectGeode();

            _app.TapConnectButton();
            // On disconnect the battery and correction icons become Invisible, not Gone.
            Assert.True(Poll.Until(() => _app.OnMain(() => !_app.Main.ConfiguredDeviceInfo.IsConnected && ConnectIcon == "blue_connect" &&
                ToolbarView<ImageView>(Resource.Id.batteryIconImageView).Visibility == ViewStates.Invisible &&
                ToolbarView<LinearLayout>(Resource.Id.correctionSourceStatusBarIcon).Visibility == ViewStates.Invisible), 10000));

            _app.TapConnectButton();
            Assert.True(Poll.Until(() => _app.OnMain(() => ConnectIcon == "green_connect") && _app.ReceiverHost.Current != null, 30000));
        }

        [Fact]
        public void NotificationsStop_DisconnectsTheGeode()
        {
            _app.ConnectGeode();
            // Found by its title; null when the foreground service has posted nothing.
            var notification = ConnectionNotification();
            Assert.NotNull(notification);

            // Sends the Stop action's pending intent on the main thread, as a tap on the action
            // would.
            _app.OnMain(() => notification.Actions.Single(a => a.Title == "Stop").ActionIntent.Send());

            // Both the toolbar and the removed notification must show the stop within 10 seconds.
            Assert.True(Poll.Until(() => _app.OnMain(() => !_app.Main.ConfiguredDeviceInfo.IsConnected && ConnectIcon == "blue_connect") &&
                ConnectionNotification() == null, 10000));
        }

        [Fact]
        public void ALostLink_IsReported_AndTheToolbarShowsTheGeodeDisconnected()
        {
            _app.ConnectGeode();
            var receiverName = _app.ReceiverHost.Current.ReceiverName;

            _app.Receiver.DropClients();

            // The receiver's name is read before the drop, since the dialog's title is built from
            // it.
            var lost = _app.WaitForDialog("Connection lost to " + receiverName, 10000);
            Assert.Equal("Trying to recover the connection.", _app.OnMain(() => lost.Message));
            _app.OnMain(() => lost.GetButton((int)DialogButtonType.Positive).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => !_app.Main.ConfiguredDeviceInfo.IsConnected && ConnectIcon == "blue_connect"), 10000));
        }

        [Fact]
        public void AGeodeThatDoesNotAnswer_FailsToConnect_AndTheToolbarStaysDisconnected()
        {
            // The fixture gives the silent Geode no port, so its connection cannot succeed;
            // ChooseDevice also disconnects any device connected before.
            _app.ChooseDevice(DroidApp.SilentGeode);

            _app.TapConnectButton();
            var failed = _app.WaitForDialog(CoreResources.ConnectionFailed, 30000);
            Assert.Contains("socket might closed", _app.OnMain(() => failed.Message));
            _app.OnMain(() => failed.GetButton((int)DialogButtonType.Positive).PerformClick());

            _app.OnMain(() =>
            {
                Assert.Equal(DroidApp.SilentGeode, ToolbarView<TextView>(Resource.Id.toolbarTitle).Text);
                Assert.Equal("blue_connect", ConnectIcon);
                Assert.False(_app.Main.ConfiguredDeviceInfo.IsConnected);
            });
            // A failed connection leaves no notification behind; the silent Geode stays configured
            // until a later ConnectGeode switches back.
            Assert.Null(ConnectionNotification());
        }
    }
}
