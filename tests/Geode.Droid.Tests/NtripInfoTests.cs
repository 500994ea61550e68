using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Geode.Droid.Views.Configuration;
using Mvvm.Core;
using Stubs.Ntrip;
using Xunit;
using GarrinixResources = GARRINIX.Properties.Resources;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The NTRIP info screen, opened from the toolbar's correction source once the caster is saved and its mount point
    /// downloaded on the receiver settings' NTRIP page: it starts NTRIP against the caster replacement, shows the
    /// corrections' age and the bytes received, stops it, and logs each step; a caster that refuses the user is reported.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public sealed class NtripInfoTests : IDisposable
    {
        private const string MountPoint = "GEODE32";

        private readonly DroidApp _app;
        private readonly NtripCaster _caster;
        private readonly string _correctionsFile = Path.GetTempFileName();

        public NtripInfoTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
            _app.ConnectGeode();
            File.WriteAllBytes(_correctionsFile, Enumerable.Repeat((byte)0xD3, 700).ToArray());
            _caster = new NtripCaster(0, new[] { new NtripMountPoint(MountPoint, "RTCM 3.2") }, "surveyor", "secret", _correctionsFile);
            _caster.Start();
        }

        [Fact]
        public void Ntrip_Starts_ShowsTheBytesReceived_AndStops()
        {
            SaveCaster("secret");
            var screen = OpenNtripInfo();

            Tap(screen, Resource.Id.ntrip_toggle_button);
            Assert.True(Poll.Until(() => int.Parse(Text(screen, Resource.Id.ntrip_bytes_received)) > 0 &&
                                         Text(screen, Resource.Id.ntrip_toggle_button) == GarrinixResources.StopNTRIP, 15000), Log(screen));
            Assert.Contains("NTRIP connection initiated for mountpoint: " + MountPoint, Log(screen));
            // The age of the corrections in the receiver's GGA.
            Assert.True(Poll.Until(() => Text(screen, Resource.Id.ntrip_diff_age) == "3"));

            Tap(screen, Resource.Id.ntrip_toggle_button);
            Assert.True(Poll.Until(() => Text(screen, Resource.Id.ntrip_toggle_button) == GarrinixResources.StartNTRIP), Log(screen));
            Assert.True(Poll.Until(() => Log(screen).Contains("NTRIP disconnecting: " + MountPoint)), Log(screen));
        }

        [Fact]
        public void AWrongPassword_IsReported_AndNtripStaysStopped()
        {
            SaveCaster("wrong");
            var screen = OpenNtripInfo();

            Tap(screen, Resource.Id.ntrip_toggle_button);
            // The refusal is reported, and the refused connection also counts as one lost: the user answers both,
            // the dialog on top first.
            var notices = new List<AlertDialog>();
            Assert.True(Poll.Until(() => _app.OnMain(() =>
            {
                var notice = Dialog.Shown.OfType<AlertDialog>()
                    .LastOrDefault(d => (d.Title == "NTRIP Failure" || d.Title == GarrinixResources.NTRIPConnection) && !notices.Contains(d));
                if (notice != null)
                {
                    notices.Add(notice);
                    notice.GetButton((int)DialogButtonType.Positive).PerformClick();
                }

                return notices.Count == 2;
            }), 15000), Log(screen));
            Assert.Contains(notices, n => n.Title == "NTRIP Failure" && n.Message.Contains(GarrinixResources.NtripUnauthorized));

            Assert.True(Poll.Until(() => Text(screen, Resource.Id.ntrip_toggle_button) == GarrinixResources.StartNTRIP &&
                                         Log(screen).Contains(GarrinixResources.NtripUnauthorized)), Log(screen));

            // With the notices answered, back goes through the view host, which closes the screen.
            _app.GoHome();
            Assert.Null(_app.OnMain(() => App.IoC.Get<IViewNavigation>().CurrentScreen));
        }

        public void Dispose()
        {
            _caster.Dispose();
            File.Delete(_correctionsFile);
        }

        /// <summary>
        /// Opens the NTRIP info screen as a user does: taps the toolbar's correction source once it shows.
        /// </summary>
        private NtripInfoFragment OpenNtripInfo()
        {
            var correctionSource = _app.OnMain(() => _app.Activity.FindViewById<LinearLayout>(Resource.Id.correctionSourceStatusBarIcon));
            Assert.True(Poll.Until(() => _app.OnMain(() => correctionSource.Visibility == Android.Views.ViewStates.Visible), 10000));
            _app.OnMain(() => correctionSource.PerformClick());
            return _app.WaitForScreen<NtripInfoFragment>();
        }

        /// <summary>
        /// Saves the caster, the user and the password given on the receiver settings' NTRIP page, as a user does, then
        /// downloads the caster's mount points there: the field shows the one chosen, as a change to save unless it is
        /// the one saved already; then goes home.
        /// </summary>
        private void SaveCaster(string password)
        {
            _app.ChooseFromHome("Receiver settings");
            var root = _app.WaitForScreen<ConfigurationFragment>();
            Assert.True(Poll.Until(() => _app.Titles(root).Contains("NTRIP"), 10000), "The receiver's settings were not shown");
            var page = _app.OpenGroup(root, "NTRIP", "NTRIP Configuration");
            var fields = _app.Parameters(_app.Card(page, "NTRIP Configuration")).OfType<StringConfigurationView>().ToArray();
            _app.OnMain(() =>
            {
                var values = new[] { "127.0.0.1", _caster.Port.ToString(CultureInfo.InvariantCulture), "surveyor", password };
                for (var i = 0; i < values.Length; i++)
                {
                    fields[i].InnerEntry.Text = values[i];
                }
            });
            Save(page);

            var mountPoints = _app.Card(page, "Mount Points");
            var saved = _app.OnMain(() => MountPointField(mountPoints).Text) == MountPoint;
            _app.OnMain(() => ((ButtonConfigurationView)_app.Parameters(mountPoints)[0]).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => MountPointField(mountPoints).Text) == MountPoint, 10000), "The mount point was not shown");
            if (!saved)
            {
                Save(page);
            }

            Assert.Equal("Mount Points", _app.OnMain(() => mountPoints.FindViewById<TextView>(Resource.Id.displayName).Text));
            _app.GoHome();
        }

        private void Save(ConfigurationFragment page)
        {
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.SaveButton(page).Enabled)), "Save was not enabled");
            _app.OnMain(() => _app.SaveButton(page).PerformClick());
            Assert.True(Poll.Until(() => !_app.OnMain(() => _app.SaveButton(page).Enabled), 10000), "The settings were not saved");
        }

        private AutoCompleteTextView MountPointField(ConfigurationContainerView mountPoints) =>
            _app.OnMain(() => ((ComboBoxConfigurationView)_app.Parameters(mountPoints)[1]).AutoCompleteTextView);

        private string Text(NtripInfoFragment screen, int id) => _app.OnMain(() => screen.View.FindViewById<TextView>(id).Text ?? string.Empty);

        private string Log(NtripInfoFragment screen) => Text(screen, Resource.Id.ntrip_status_log);

        private void Tap(NtripInfoFragment screen, int id) => _app.OnMain(() => screen.View.FindViewById<Button>(id).PerformClick());
    }
}
