using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using GARRINIX.Devices.Configurations;
using GARRINIX.Ntrip;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Mvvm.Core;
using Stubs.Ntrip;
using Xunit;
using GarrinixResources = GARRINIX.Properties.Resources;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The NTRIP info screen, opened from the toolbar's correction source: it starts NTRIP against the caster
    /// replacement, shows the corrections' age and the bytes received, stops it, and logs each step; a caster that
    /// refuses the user is reported.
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
        /// Saves the caster, its mount point and the user on the receiver's NTRIP settings, with the password given,
        /// as the receiver settings save them; the settings read them back from storage when shown.
        /// </summary>
        private void SaveCaster(string password)
        {
            var storage = App.IoC.Get<IStorageManager>().Local;
            storage.Save(NtripConfiguration.CasterIpSetting, "127.0.0.1");
            storage.Save(NtripConfiguration.PortSetting, _caster.Port.ToString(CultureInfo.InvariantCulture));
            storage.Save(NtripConfiguration.UsernameSetting, "surveyor");
            storage.Save(NtripConfiguration.PasswordSetting, password);
            storage.Save(NtripMountPointsConfig.MountPointSetting, MountPoint);
            foreach (var key in new[] { NtripConfiguration.NtripConfigurationKey, NtripMountPointsConfig.NtripMountPointsKey })
            {
                ((IPersistableConfiguration)_app.ReceiverHost.Current.GetConfiguration(key)).OnRefresh(storage);
            }
        }

        private string Text(NtripInfoFragment screen, int id) => _app.OnMain(() => screen.View.FindViewById<TextView>(id).Text ?? string.Empty);

        private string Log(NtripInfoFragment screen) => Text(screen, Resource.Id.ntrip_status_log);

        private void Tap(NtripInfoFragment screen, int id) => _app.OnMain(() => screen.View.FindViewById<Button>(id).PerformClick());
    }
}
