/*
 * Checks that receiver positions reach the phone's GPS test provider while mock location is on. It
 * also checks the warning path when another app is the chosen mock location app. The app settings
 * toggle is clicked through OnMain, and the result is read from both
 * IMockLocationProvider.IsEnabled and the last known GPS location. The other app is set through
 * the AppOpsManager.MockLocationAppSetting environment variable. Context.StartedOutsideApp records
 * what the warning starts, and the finally block resets the variable and always leaves the toggle
 * on.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Geode.Droid.ViewModels;
using Xunit;
using Settings = Android.Provider.Settings;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// Mock location, the app settings' toggle: while it is on, the receiver's positions reach the GPS test provider;
    /// when the app is not the chosen mock location app, at the start or on the toggle, a warning and the developer
    /// settings come instead.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class MockLocationTests
    {
        private readonly DroidApp _app;

        public MockLocationTests(DroidApp app)
        {
            _app = app;
            // Unlike the other test classes here, the constructor does not connect; the first test
            // connects itself.
            _app.GoHome();
        }

        /// <summary>
        /// The provider is taken from the container on every read, so each assertion sees its
        /// current IsEnabled.
        /// </summary>
        private static IMockLocationProvider MockLocation => App.IoC.Get<IMockLocationProvider>();

        private AlertDialog WaitForWarning()
        {
            var warning = _app.WaitForDialog("Mock locations");
            return warning;
        }

        private void Press(AlertDialog dialog, DialogButtonType button)
        {
            _app.OnMain(() => dialog.GetButton((int)button).PerformClick());
            // Waiting for the dialog to leave Dialog.Shown makes the following checks run after it
            // has closed.
            Assert.True(Poll.Until(() => _app.OnMain(() => !Dialog.Shown.Contains(dialog))));
        }

        /// <summary>
        /// It is null when the GPS provider has no last location, which the off check below relies
        /// on.
        /// </summary>
        private static Location LastGpsLocation =>
            ((LocationManager)Application.Context.GetSystemService(Context.LocationService)).GetLastKnownLocation(LocationManager.GpsProvider);

        /// <summary>
        /// Whether the phone's GPS gives the receiver stand-in's position (45.42 N, 75.70 W).
        /// </summary>
        private static bool GpsGivesTheReceiversPosition() =>
            LastGpsLocation is { } location && Math.Abs(location.Latitude - 45.4215) < 0.001 &&
            Math.Abs(location.Longitude + 75.6972) < 0.001;

        [Fact]
        public void WhileOn_TheReceiversPositionsReachTheGpsTestProvider_AndOffStopsThem()
        {
            _app.ConnectGeode();
            // A location matches when it lies within 0.001 degrees of 45.4215 and -75.6972 on each
            // axis; the longitude test adds 75.6972 because a west longitude is negative.
            Assert.True(Poll.Until(() => GpsGivesTheReceiversPosition(), 10000), "The receiver's position did not reach the GPS provider");
            var extras = LastGpsLocation.Extras;
            // The extras must name the mock provider.
            Assert.Equal("GeodeConnect", extras.GetString("mockProvider"));
            // The battery value is polled on its own, and the null-conditional means a missing
            // location just keeps the wait going.
            Assert.True(Poll.Until(() => LastGpsLocation?.Extras.GetInt("battery") == 85, 10000), "The receiver's battery did not reach the GPS provider");

            _app.ChooseFromHome("App settings");
            var screen = _app.WaitForScreen<AppSettingsFragment>();
            var toggle = _app.OnMain(() => screen.View.FindViewById<CheckBox>(Resource.Id.mockLocationCheckbox));
            _app.OnMain(() => toggle.PerformClick());
            // Both checks run right after the click with no wait, so turning it off must disable
            // the provider and clear the last GPS location at once.
            Assert.False(MockLocation.IsEnabled);
            Assert.Null(LastGpsLocation);

            _app.OnMain(() => toggle.PerformClick());
            Assert.True(MockLocation.IsEnabled);
            // Once on again, the position must reach the GPS provider anew.
            Assert.True(Poll.Until(() => GpsGivesTheReceiversPosition(), 10000), "Turned on again, the position did not reach the GPS provider");
        }

        [Fact]
        public void Start_WhenAnotherAppMocksLocations_WarnsOnceTheAppShows()
        {
            // Only the text the fixture holds as StartWarning is checked.
            Assert.Contains("choose this app as the mock location app", _app.StartWarning);
        }

        [Fact]
        public void Toggle_WhenAnotherAppMocksLocations_WarnsAndOpensDeveloperSettings_OrStaysOffOnCancel()
        {
            _app.ChooseFromHome("App settings");
            var screen = _app.WaitForScreen<AppSettingsFragment>();
            var toggle = _app.OnMain(() => screen.View.FindViewById<CheckBox>(Resource.Id.mockLocationCheckbox));
            // The test needs the toggle on to begin with, so that its first click tries to turn it
            // off.
            Assert.True(_app.OnMain(() => toggle.Checked));
            // Naming another package as the mock location app makes the toggle warn.
            Environment.SetEnvironmentVariable(AppOpsManager.MockLocationAppSetting, "com.example.othermock");
            try
            {
                _app.OnMain(() => toggle.PerformClick());
                var warning = WaitForWarning();
                Assert.Contains("choose this app as the mock location app", _app.OnMain(() => warning.Message));
                // Only outside starts made after this count are checked.
                var started = Context.StartedOutsideApp.Count;
                Press(warning, DialogButtonType.Positive);
                // Single proves the positive button started exactly one outside activity, and that
                // it was the developer settings.
                Assert.Equal(Settings.ActionApplicationDevelopmentSettings, Context.StartedOutsideApp.Skip(started).Single().Action);
                // Going to the developer settings leaves mock location disabled.
                Assert.False(MockLocation.IsEnabled);

                _app.OnMain(() => toggle.PerformClick());
                // Cancelling the second warning must leave the box unchecked and the provider
                // disabled.
                Press(WaitForWarning(), DialogButtonType.Negative);
                Assert.True(Poll.Until(() => _app.OnMain(() => !toggle.Checked)));
                Assert.False(MockLocation.IsEnabled);
            }
            finally
            {
                Environment.SetEnvironmentVariable(AppOpsManager.MockLocationAppSetting, null);
                _app.OnMain(() =>
                {
                    // If the box is checked it is first clicked off, so the final click always
                    // turns it on while the variable is clear and the provider ends enabled.
                    if (toggle.Checked)
                    {
                        toggle.PerformClick();
                    }

                    toggle.PerformClick();
                });
                Assert.True(MockLocation.IsEnabled);
            }
        }
    }
}
