/*
 * Drives the start screen through the shared DroidApp. It reads the home list and the toolbar
 * menu, opens screens from them, and checks where back and the debug screen's dialogs lead. Every
 * view is read or touched inside OnMain, so it runs on the main thread. Poll.Until waits outside
 * it for toasts and fragments that appear after a click returns. All tests in the collection use
 * one app, so each test starts with GoHome, and a test that leaves a screen open ends with it.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Droid.Fragments;
using Geode.Droid.Fragments.Dialogs;
using Geode.Droid.Tests.Helpers;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The start: the toolbar and the home menu, opening a screen from the menu and going back, and
    /// the debug screen from the toolbar's menu, which back leaves after a cancelled progress.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class StartTests
    {
        /// <summary>
        /// The app shared by every test in the collection, so its activity, screens and back stack
        /// carry over from one test to the next.
        /// </summary>
        private readonly DroidApp _app;

        public StartTests(DroidApp app)
        {
            _app = app;
            // Returning home here gives each test the same starting screen, whatever the previous
            // test left open.
            _app.GoHome();
        }

        /// <summary>
        /// Looked up again on each use, so it reads the toolbar of the activity that is current at
        /// that moment.
        /// </summary>
        private Toolbar Toolbar => _app.Activity.FindViewById<Toolbar>(Resource.Id.toolbar);

        [Fact]
        public void Start_ShowsChooseConnection_AndTheMenusEntries()
        {
            Assert.Equal("Choose connection", _app.StartTitle);
            _app.OnMain(() =>
            {

                // The home screen's view is the menu list itself, and its children are the rows
                // laid out, read here by their title text.
                var home = (ListView)_app.Screen.View;
                var rows = Enumerable.Range(0, home.ChildCount)
                    .Select(i => home.GetChildAt(i).FindViewById<TextView>(Resource.Id.menu_item_title_text).Text);
                Assert.Equal(new[] { "Device setup", "Receiver settings", "App settings", "TCP server", "Location info", "Skyplot",
                    "Waypoints", "Terminal" }, rows);

                // The toolbar menu repeats the home entries and adds Debug as its last item, which
                // the debug test relies on by taking the final item.
                var toolbarMenu = Enumerable.Range(0, Toolbar.Menu.Size()).Select(i => Toolbar.Menu.GetItem(i).Title);
                Assert.Equal(new[] { "Device setup", "Receiver settings", "App settings", "TCP server", "Location info", "Skyplot",
                    "Waypoints", "Terminal", "Debug" }, toolbarMenu);
            });
        }

        [Fact]
        public void ChoosingAnEntry_OpensItsScreen_AndBackReturnsHome()
        {
            _app.ChooseFromHome("App settings");
            _app.WaitForScreen<AppSettingsFragment>();

            _app.GoHome();
            // Back at home, the fragment back stack must be empty, so the opened screen left no
            // entry behind.
            Assert.Equal(0, _app.OnMain(() => _app.Activity.SupportFragmentManager.BackStackEntryCount));
        }

        [Fact]
        public void DebugScreen_ShowsAToast_AUserNotification_AndAProgressDialog()
        {
            // Debug is the toolbar menu's last item, so its id is taken from position Size() - 1
            // and performed as if chosen.
            _app.OnMain(() => Toolbar.Menu.PerformIdentifierAction(Toolbar.Menu.GetItem(Toolbar.Menu.Size() - 1).ItemId, MenuPerformFlags.None));
            var debug = _app.WaitForScreen<DebugFragment>();

            _app.OnMain(() =>
            {
                debug.View.FindViewById<EditText>(Resource.Id.debug_toast_Message).Text = "Hello from the debug screen";
                debug.View.FindViewById<Button>(Resource.Id.debug_sendToastButton).PerformClick();
            });
            // Polled because the toast may be recorded in Toast.Shown after the click has
            // returned.
            Assert.True(Poll.Until(() => Toast.Shown.Any(t => t.Contains("Hello from the debug screen"))));

            _app.OnMain(() =>
            {
                debug.View.FindViewById<EditText>(Resource.Id.debug_userNotification_Caption).Text = "Debug notice";
                // Position 1 of the actions spinner is chosen before sending, and the
                // notification's positive button is then expected to report "Tapped Action 1".
                debug.View.FindViewById<Spinner>(Resource.Id.debug_userNotification_Actions).SetSelection(1);
            });
            _app.OnMain(() => debug.View.FindViewById<Button>(Resource.Id.debug_sendUserNotificationButton).PerformClick());
            var notice = _app.WaitForDialog("Debug notice");
            _app.OnMain(() => notice.GetButton((int)DialogButtonType.Positive).PerformClick());
            Assert.True(Poll.Until(() => Toast.Shown.Any(t => t.Contains("Tapped Action 1"))));

            _app.OnMain(() => debug.View.FindViewById<Button>(Resource.Id.debug_send_progress_dialog_button).PerformClick());
            // This first progress has no cancel command, so it must appear and then close on its
            // own: one poll waits for it in the fragment manager, the next for its removal.
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.Activity.SupportFragmentManager.Fragments.OfType<ProgressDialogFragment>().Any())));
            Assert.True(Poll.Until(() => _app.OnMain(() => !_app.Activity.SupportFragmentManager.Fragments.OfType<ProgressDialogFragment>().Any())));

            // A progress with a cancel command, cancelled: back then leaves the debug screen.
            _app.OnMain(() => debug.View.FindViewById<SwitchCompat>(Resource.Id.debug_progress_dialog_has_cancel).Checked = true);
            _app.OnMain(() => debug.View.FindViewById<Button>(Resource.Id.debug_send_progress_dialog_button).PerformClick());
            ProgressDialogFragment progress = null;
            // Captured inside the poll so that the next step can press the dialog's own negative
            // button.
            Assert.True(Poll.Until(() => (progress = _app.OnMain(() => _app.Activity.SupportFragmentManager.Fragments.OfType<ProgressDialogFragment>().FirstOrDefault())) != null));
            _app.OnMain(() => ((AlertDialog)progress.Dialog).GetButton((int)DialogButtonType.Negative).PerformClick());
            Assert.True(Poll.Until(() => Toast.Shown.Any(t => t.Contains("Cancelled Progress Dialog"))));
            // Leaves the shared app on the start screen for the next test.
            _app.GoHome();
        }
    }
}
