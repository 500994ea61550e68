/*
 * Exercises profiles on the receiver settings screen through its spinner and create button,
 * checking both the views and the saved settings. OpenReceiverSettings connects and waits for the
 * spinner to be enabled. CreateProfile fills in the name dialog, and SpinnerText reads every
 * adapter row and the one shown. Profiles are removed in finally blocks straight from the settings
 * and then saved, and the units test also puts the app's units back, so a failing test leaves no
 * profile or changed units behind.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using static Geode.Droid.Tests.Helpers.DroidApp;
using SELVEREN.Common.Core.Units;
using SELVEREN.Common.Logging;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// Profiles on the receiver settings screen: creating one from the current settings, and choosing one in the
    /// spinner, which applies it.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class ProfileTests
    {
        /// <summary>
        /// Every test uses this one name, so RemoveProfiles can find what the tests made.
        /// </summary>
        private const string ProfileName = "Survey";

        private readonly DroidApp _app;

        public ProfileTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
        }

        private Spinner Profiles(ConfigurationFragment screen) =>
            _app.OnMain(() => screen.View.FindViewById<Spinner>(Resource.Id.profile_spinner));

        /// <summary>
        /// The spinner's rows, and the row it shows.
        /// </summary>
        private (string[] Rows, string Shown) SpinnerText(ConfigurationFragment screen) => _app.OnMain(() =>
        {
            var spinner = Profiles(screen);
            // The adapter can be null, which gives no rows; each row is built with GetView without
            // a view to reuse and is read as a TextView.
            var rows = Enumerable.Range(0, spinner.Adapter?.Count ?? 0)
                .Select(i => ((TextView)spinner.Adapter.GetView(i, null, spinner)).Text).ToArray();
            // A negative SelectedItemPosition means nothing is selected, and then Shown is null
            // rather than an index error.
            return (rows, spinner.SelectedItemPosition < 0 ? null : rows[spinner.SelectedItemPosition]);
        });

        /// <summary>
        /// Connects the Geode and opens its settings, once the profiles are loaded.
        /// </summary>
        private ConfigurationFragment OpenReceiverSettings()
        {
            _app.ConnectGeode();
            _app.ChooseFromHome("Receiver settings");
            var screen = _app.WaitForScreen<ConfigurationFragment>();
            // An enabled spinner is taken as the sign that the profiles have loaded.
            Assert.True(Poll.Until(() => _app.OnMain(() => screen.View.FindViewById<Spinner>(Resource.Id.profile_spinner).Enabled), 10000),
                "The profiles were not loaded");
            return screen;
        }

        /// <summary>
        /// Taps the create button, enters the name and taps OK.
        /// </summary>
        private void CreateProfile(ConfigurationFragment screen, string name)
        {
            _app.OnMain(() => screen.View.FindViewById<ImageButton>(Resource.Id.button_create_profile).PerformClick());
            var dialog = _app.WaitForDialog("Enter a profile name");
            _app.OnMain(() =>
            {
                // The EditText is found by searching the dialog's window view.
                Find<EditText>(dialog.Window.DecorView).Text = name;
                dialog.GetButton((int)DialogButtonType.Positive).PerformClick();
            });
        }

        /// <summary>
        /// Removes the profiles the test made, without the manage profiles screen (ManageProfilesTests covers its
        /// delete).
        /// </summary>
        private static void RemoveProfiles()
        {
            // Every profile with the test's name is removed, duplicates included; the
            // null-conditional skips the removal when there is no list.
            Settings.ConfigurationProfiles?.RemoveAll(p => p.ProfileName == ProfileName);
            // Saving makes the stored settings match the cleaned list.
            Settings.Save(App.IoC.Get<IStorageManager>());
        }

        [Fact]
        public void CreateProfile_WithAName_IsListedAndSelected_AndABlankNameIsRefused()
        {
            try
            {
                var screen = OpenReceiverSettings();
                // A fresh screen shows the placeholder row before any profile is chosen.
                Assert.Equal("No profile selected", SpinnerText(screen).Shown);

                var toasts = Toast.Shown.Count;
                // A name of only spaces must be refused with the prompt toast and must not be
                // stored.
                CreateProfile(screen, "   ");
                Assert.True(Poll.Until(() => Toast.Shown.Skip(toasts).Contains("Enter a profile name")));
                Assert.DoesNotContain(Settings.ConfigurationProfiles, p => p.ProfileName == "   ");

                CreateProfile(screen, ProfileName);
                // The new profile must be shown, listed first and followed by the placeholder row.
                Assert.True(Poll.Until(() => SpinnerText(screen) is var s && s.Shown == ProfileName &&
                                             s.Rows.SequenceEqual(new[] { ProfileName, "No profile selected" })));
                // Stored holds the saved settings; comparing with true lets a missing object or
                // list keep the wait going instead of throwing.
                Assert.True(Poll.Until(() => Stored?.ConfigurationProfiles?.Any(p => p.ProfileName == ProfileName) == true),
                    "The profile was not saved");
            }
            finally
            {
                RemoveProfiles();
            }
        }

        /// <summary>
        /// Switches the app's units on the app settings screen and saves them.
        /// </summary>
        private void SwitchUnits()
        {
            // The units are read first so the switch goes the other way: Metric presses the feet
            // button, anything else presses the metric button.
            var units = Settings.CurrentUnits;
            _app.GoHome();
            _app.ChooseFromHome("App settings");
            var settings = _app.WaitForScreen<AppSettingsFragment>();
            _app.OnMain(() => settings.View.FindViewById<Button>(units == UnitSystem.Metric ? Resource.Id.unitsFeetButton : Resource.Id.unitsMetricButton).PerformClick());
            // Save is enabled only after the change, so waiting for it makes the click below take
            // effect.
            Assert.True(Poll.Until(() => _app.OnMain(() => settings.View.FindViewById<View>(Resource.Id.fab_save).Enabled)));
            _app.OnMain(() => settings.View.FindViewById<View>(Resource.Id.fab_save).PerformClick());
            // The switch counts only once the app's current units really differ.
            Assert.True(Poll.Until(() => Settings.CurrentUnits != units));
            _app.GoHome();
        }

        [Fact]
        public void ChoosingAProfile_AppliesIt()
        {
            // The profile is created under these units, then SwitchUnits changes them. For
            // example, metric at the start becomes feet, and choosing the profile must bring
            // metric back.
            var units = Settings.CurrentUnits;
            try
            {
                CreateProfile(OpenReceiverSettings(), ProfileName);
                Assert.True(Poll.Until(() => Stored?.ConfigurationProfiles?.Any(p => p.ProfileName == ProfileName) == true));
                SwitchUnits();

                var screen = OpenReceiverSettings();
                Assert.Equal("No profile selected", SpinnerText(screen).Shown);
                var sent = _app.Receiver.Commands.Count;
                // Position 0 is the profile, since the rows are the profile first and the
                // placeholder last.
                _app.OnMain(() => Profiles(screen).SetSelection(0));

                // Applying must both restore the units and show the profile in the spinner.
                Assert.True(Poll.Until(() => Settings.CurrentUnits == units && SpinnerText(screen).Shown == ProfileName, 10000));
                // $JSAVE is awaited first; once it has been seen, the precision command must
                // already be among the commands sent.
                Assert.True(Poll.Until(() => _app.Receiver.Commands.Skip(sent).Contains("$JSAVE")), "The profile was not applied to the receiver");
                Assert.Contains("$JNMEA,PRECISION,8", _app.Receiver.Commands.Skip(sent));
            }
            finally
            {
                RemoveProfiles();
                // Units are saved back only if they still differ, which covers a failure before
                // the profile was applied.
                if (Settings.CurrentUnits != units)
                {
                    Settings.CurrentUnits = units;
                    Settings.Save(App.IoC.Get<IStorageManager>());
                }
            }
        }
    }
}
