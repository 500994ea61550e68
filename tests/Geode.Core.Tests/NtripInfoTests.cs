using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GARRINIX.Devices.Configurations;
using GARRINIX.Ntrip;
using GARRINIX.Tests.Helpers;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Mvvm.Core.Notification;
using Stubs.Ntrip;
using Xunit;
using GarrinixResources = GARRINIX.Properties.Resources;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The NTRIP info screen, opened from the main view model, starts and stops the receiver's
    /// NTRIP client against the caster replacement on 127.0.0.1 and shows the client's status log.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class NtripInfoTests : IDisposable
    {
        private const string MountPoint = "GEODE32";

        private readonly AppFixture _app;
        private readonly NtripCaster _caster;
        private readonly string _correctionsFile = Path.GetTempFileName();
        private readonly TestTextBox _log = new TestTextBox();
        private readonly NtripInfoViewModel _screen;

        public NtripInfoTests(AppFixture app)
        {
            _app = app;
            _app.Notifications.Clear();
            File.WriteAllBytes(_correctionsFile, Enumerable.Repeat((byte) 0xD3, 700).ToArray());
            _caster = new NtripCaster(0, new[] { new NtripMountPoint(MountPoint, "RTCM 3.2") }, "surveyor", "secret", _correctionsFile);
            _caster.Start();
            _app.Connect();

            // The caster as the user saved it on the receiver's NTRIP settings, which read it back
            // from storage when shown.
            var storage = _app.Storage.Local;
            storage.Save(NtripConfiguration.CasterIpSetting, "127.0.0.1");
            storage.Save(NtripConfiguration.PortSetting, _caster.Port.ToString(CultureInfo.InvariantCulture));
            storage.Save(NtripConfiguration.UsernameSetting, "surveyor");
            storage.Save(NtripConfiguration.PasswordSetting, "secret");
            storage.Save(NtripMountPointsConfig.MountPointSetting, MountPoint);
            foreach (var key in new[] { NtripConfiguration.NtripConfigurationKey, NtripMountPointsConfig.NtripMountPointsKey })
            {
                ((IPersistableConfiguration) _app.DeviceManager.ReceiverHost.Current.GetConfiguration(key)).OnRefresh(storage);
            }

            _app.Container.Get<MainViewModel>().ShowNtripInfo();
            _screen = Assert.IsType<NtripInfoViewModel>(_app.CurrentViewModel);
            // The screen's view gives the console its text box.
            _screen.ConsoleViewModel.LoadTextBox(_log);
        }

        [Fact]
        public void ToggleStartsAndStopsNtripAndTheStatusLogIsShown()
        {
            Start();
            Assert.Equal(GarrinixResources.StopNTRIP, _screen.NtripButtonText);
            Assert.NotEmpty(_caster.GgaSentences);
            Assert.True(Poll.Until(() => _log.Text.Contains("NTRIP connection initiated for mountpoint: " + MountPoint)), _log.Text);

            _screen.ToggleNtripCommand.Execute(null);

            Assert.True(Poll.Until(() => !_screen.IsNtripStarted));
            Assert.Equal(GarrinixResources.StartNTRIP, _screen.NtripButtonText);
            Assert.True(Poll.Until(() => _log.Text.Contains("NTRIP disconnecting: " + MountPoint)), _log.Text);
        }

        /// <summary>
        /// GARRINIX tells the user through its notification helper, which MainModule joins to
        /// Mvvm.Core's notifications.
        /// </summary>
        [Fact]
        public void ACasterThatClosesIsReportedToTheUser()
        {
            Start();

            _caster.Dispose();

            var notice = _app.Notifications.WaitForUserNotification(n => n.Message == GarrinixResources.LostNtripConnectionError);
            Assert.NotNull(notice);
            Assert.Equal(GarrinixResources.NTRIPConnection, notice.Caption);
            Assert.Equal(NotificationSeverity.Warning, notice.Severity);
        }

        public void Dispose()
        {
            _screen.CancelCommand.Execute(null);
            _caster.Dispose();
            File.Delete(_correctionsFile);
            _app.Notifications.Clear();
        }

        /// <summary>
        /// Starts NTRIP as the screen's button does and waits until corrections arrive; the client
        /// sends its request with the receiver's next GGA.
        /// </summary>
        private void Start()
        {
            _screen.ToggleNtripCommand.Execute(null);

            Assert.True(Poll.Until(() => _app.PushFix(48.1173, 11.5167) != null && _screen.BytesReceived > 0));
            Assert.True(_screen.IsNtripStarted);
        }
    }
}
