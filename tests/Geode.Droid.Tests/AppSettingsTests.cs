/*
 * Helpers open the app settings from home and tap views by id on the main thread. They also map a
 * position format to its button, wait for save to be enabled before tapping it, and read the
 * location info rows. The first test switches units, position format and hemisphere display away
 * from their current values and saves. It checks that the stored settings changed and that
 * location info shows the position in the new form, then restores all three in a finally block.
 * The second test changes the units and presses back. It checks that cancelling stays on the
 * screen and that declining leaves without saving.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using static Geode.Droid.Tests.Helpers.DroidApp;
using Google.Android.Material.FloatingActionButton;
using SELVEREN.Common.Core.Units;
using SELVEREN.Common.Logging;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// App settings: units, position format and hemisphere, saved for the next start.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class AppSettingsTests
    {
        private readonly DroidApp _app;

        public AppSettingsTests(DroidApp app)
        {
            _app = app;
            // Each test starts from the home screen.
            _app.GoHome();
        }

        private AppSettingsFragment OpenAppSettings()
        {
            _app.ChooseFromHome("App settings");
            return _app.WaitForScreen<AppSettingsFragment>();
        }

        /// <summary>
        /// Views are touched only on the main thread, so the click goes through OnMain.
        /// </summary>
        private void Tap(AppSettingsFragment screen, int id) =>
            _app.OnMain(() => screen.View.FindViewById(id).PerformClick());

        /// <summary>
        /// Any other format falls to the degrees-minutes button.
        /// </summary>
        private static int FormatButton(string format) => format switch
        {
            PositionFormat.DecimalDegrees => Resource.Id.decimalDegreesButton,
            PositionFormat.DegreesMinutesSeconds => Resource.Id.degreesMinSecondsButton,
            _ => Resource.Id.degreesMinutesButton
        };

        private void Save(AppSettingsFragment screen)
        {
            // The test polls until save is enabled before tapping it, and fails with this message
            // if it never is.
            Assert.True(Poll.Until(() => _app.OnMain(() => screen.View.FindViewById<FloatingActionButton>(Resource.Id.fab_save).Enabled)),
                "Save was not enabled");
            Tap(screen, Resource.Id.fab_save);
        }

        /// <summary>
        /// The location info screen's rows: caption, data and units.
        /// </summary>
        private (string Caption, string Data, string Units)[] LocationInfo(LocationInfoFragment screen) => _app.OnMain(() =>
        {
            // The fragment's root view is the list itself. Only rows laid out as children are
            // read, not every item in the adapter.
            var list = (RecyclerView)screen.View;
            return Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt)
                .Select(row => (row.FindViewById<TextView>(Resource.Id.locationinfo_item_view_caption).Text,
                                row.FindViewById<TextView>(Resource.Id.locationinfo_item_view_data).Text,
                                row.FindViewById<TextView>(Resource.Id.locationinfo_item_view_units).Text))
                .ToArray();
        });

        [Fact]
        public void ChangingUnitsFormatAndHemisphere_AndSaving_ChangeWhatLocationInfoShows_AndKeepThemForTheNextStart()
        {
            _app.ConnectGeode();
            var units = Settings.CurrentUnits;
            var format = Settings.GnssSettings.PositionStringFormat;
            var hemisphere = Settings.GnssSettings.ShowHemisphere;
            // This picks the other unit system: if the units are metric now, the test switches to
            // feet.
            var imperial = units == UnitSystem.Metric;
            // The format switches to degrees-minutes-seconds, unless it already is that, in which
            // case it goes to decimal degrees.
            var degreesMinutesSeconds = format != PositionFormat.DegreesMinutesSeconds;
            try
            {
                var screen = OpenAppSettings();
                Tap(screen, imperial ? Resource.Id.unitsFeetButton : Resource.Id.unitsMetricButton);
                Tap(screen, FormatButton(degreesMinutesSeconds ? PositionFormat.DegreesMinutesSeconds : PositionFormat.DecimalDegrees));
                // The checkbox toggles, so it ends opposite to the current hemisphere setting, as
                // the next line checks.
                Tap(screen, Resource.Id.showHemisphereCheckbox);
                Assert.True(_app.OnMain(() => screen.View.FindViewById<CheckBox>(Resource.Id.showHemisphereCheckbox).Checked) != hemisphere);
                Save(screen);

                // The test polls until the units are stored, then reads the other two settings
                // from the same stored copy.
                Assert.True(Poll.Until(() => Stored.CurrentUnits != units));
                var stored = Stored;
                Assert.NotEqual(format, stored.GnssSettings.PositionStringFormat);
                Assert.NotEqual(hemisphere, stored.GnssSettings.ShowHemisphere);

                // The receiver stand-in's position: 45° 25.29' N, 75° 41.83' W, about 80 m (262 feet).
                _app.GoHome();
                _app.ChooseFromHome("Location info");
                var location = _app.WaitForScreen<LocationInfoFragment>();
                // " N" is removed first. 25.29' is 25' 17.4", so seconds form reads 45° 25' 17.4";
                // decimal form reads 45.4215.
                var latitude = degreesMinutesSeconds ? @"^45° 25' \d\d\.\d+""$" : @"^45\.42\d+°?$";
                // If the hemisphere was shown before the toggle, it is now hidden, so longitude is
                // signed (-75, no W). Otherwise it now ends in W.
                var longitude = hemisphere ? @"^-75[^W]*$" : @"^75.*W$";
                Assert.True(Poll.Until(() => LocationInfo(location) is var rows &&
                                             rows.Any(r => r.Caption == "Latitude" && Regex.IsMatch(r.Data.Replace(" N", ""), latitude)) &&
                                             rows.Any(r => r.Caption == "Longitude" && Regex.IsMatch(r.Data.Trim(), longitude)) &&
                                             rows.Any(r => r.Caption == "Altitude" && r.Units == (imperial ? "feet" : "meters") &&
                                                           (imperial ? r.Data.StartsWith("26") : r.Data.StartsWith("80."))), 10000),
                    string.Join(", ", LocationInfo(location).Select(r => $"{r.Caption} {r.Data} {r.Units}")));
            }
            finally
            {
                // The finally block runs even after a failure. The units and format buttons set
                // their values directly; tapping the checkbox again toggles it back.
                _app.GoHome();
                var screen = OpenAppSettings();
                Tap(screen, units == UnitSystem.Metric ? Resource.Id.unitsMetricButton : Resource.Id.unitsFeetButton);
                Tap(screen, FormatButton(format));
                Tap(screen, Resource.Id.showHemisphereCheckbox);
                Save(screen);
                // The test waits until all three settings are stored back as they were.
                Assert.True(Poll.Until(() => Stored.CurrentUnits == units && Stored.GnssSettings.ShowHemisphere == hemisphere
                    && Stored.GnssSettings.PositionStringFormat == format));
            }
        }

        [Fact]
        public void Back_WithUnsavedChanges_Asks_CancelStays_AndNoLeavesWithoutSaving()
        {
            var units = Settings.CurrentUnits;
            var screen = OpenAppSettings();
            Tap(screen, units == UnitSystem.Metric ? Resource.Id.unitsFeetButton : Resource.Id.unitsMetricButton);

            // Neutral dismisses the prompt, and the app settings screen stays current.
            Back(DialogButtonType.Neutral);
            Assert.Same(screen, _app.OnMain(() => _app.Screen));

            // Negative leaves for home without saving.
            Back(DialogButtonType.Negative);
            _app.WaitForScreen<HomeFragment>();
            // The units are unchanged both in memory and in storage, because nothing was saved.
            Assert.Equal(units, Settings.CurrentUnits);
            Assert.Equal(units, Stored.CurrentUnits);
        }

        /// <summary>
        /// Presses back, which asks whether to save the changes, and answers with the button.
        /// </summary>
        private void Back(DialogButtonType answer)
        {
            // Back is pressed through the activity on the main thread, as the hardware key would.
            _app.OnMain(() => _app.Activity.OnBackPressed());
            var prompt = _app.WaitForDialog("Unsaved Changes");
            _app.OnMain(() => prompt.GetButton((int)answer).PerformClick());
            // The test waits until the prompt is gone, so a later step does not find it still
            // open.
            Assert.True(Poll.Until(() => _app.OnMain(() => !Dialog.Shown.Contains(prompt))));
        }
    }
}
