using System;
using System.Threading;
using GARRINIX.Positioning;
using GARRINIX.Tests.Helpers;
using Geode.Core.IoC;
using Geode.Core.Model;
using Geode.Core.Services;
using Mvvm.Core;
using Xunit;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// The app for every test, started once for the test assembly as App starts it: through
    /// <see cref="MainModule.Initialize"/> on the <see cref="TestPlatformServices"/> (the process-wide
    /// <see cref="System.Mvvm.Current"/> and view model locator can be set only once). It keeps
    /// every toast and user notification sent.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private readonly TestPlatformServices _platform = new TestPlatformServices();
        private DateTime _clock = new DateTime(2024, 3, 7, 9, 5, 0, DateTimeKind.Utc);

        public AppFixture()
        {
            Notifications = new NotificationRecorder();
            Container = MainModule.Initialize(_platform);
        }

        /// <summary>
        /// The container MainModule returned.
        /// </summary>
        public IAppServiceContainer Container { get; }

        public IDeviceManager DeviceManager => Container.Get<IDeviceManager>();

        public TestFilePickerService FilePicker => (TestFilePickerService) Container.Get<IFilePickerService>();

        public TestLocations Locations => (TestLocations) _platform.Locations;

        public NotificationRecorder Notifications { get; }

        /// <summary>
        /// The port of the last connection, or null before the first.
        /// </summary>
        public TestSerialPort Port => _platform.Ports.Port;

        public AppSettings Settings => Container.Get<AppSettings>();

        public IStorageManager Storage => Container.Get<IStorageManager>();

        public IViewNavigation ViewHost => Container.Get<IViewNavigation>();

        /// <summary>
        /// The view model of the screen the view host is showing, or null when none is.
        /// </summary>
        public object CurrentViewModel => (_platform.Presenter.Content as IView)?.DataContext;

        /// <summary>
        /// Connects the Geode on a new test port, or on the one given (whose scripted answers come
        /// before the Geode's), as the app does when the user picks the device
        /// (<see cref="DeviceManagerBase.OpenConnection"/>), replacing any current connection. It
        /// connects outside the test's synchronization context, as the app connects off its UI
        /// thread: the receiver's polling loops started there run on after the test, and xunit
        /// waits for those a test's context starts.
        /// </summary>
        /// <returns>The new port, answering as a Geode.</returns>
        public TestSerialPort Connect(TestSerialPort port = null)
        {
            port = (port ?? new TestSerialPort()).AnswerAsGeode();
            _platform.Ports.Port = port;
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                DeviceManager.OpenConnection(new TestDevice());
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }

            return port;
        }

        /// <summary>
        /// Pushes one epoch with a fix of the given quality (GPS by default) at the given place into
        /// the connected port, then the next epoch's that closes it, and waits until the receiver
        /// reports the position.
        /// </summary>
        /// <returns>The position, or null when the receiver did not report it within 5 s.</returns>
        public GnssPosition PushFix(double latitude, double longitude, double altitude = 100, int fixQuality = 1)
        {
            var time = _clock;
            _clock = _clock.AddSeconds(2);
            Port.Push(GeodeScripts.Epoch(time, latitude, longitude, altitude, fixQuality) +
                      GeodeScripts.Epoch(time.AddSeconds(1), latitude, longitude, altitude, fixQuality));

            GnssPosition position = null;
            var reported = Poll.Until(() => (position = DeviceManager.ReceiverHost.Current?.Position) != null &&
                                            Math.Abs(position.Latitude - latitude) < 1e-5 &&
                                            Math.Abs(position.Longitude - longitude) < 1e-5);
            return reported ? position : null;
        }

        public void Dispose()
        {
            DeviceManager.CloseConnection();
            Notifications.Dispose();
            Container.Dispose();
            Locations.Dispose();
        }
    }

    /// <summary>
    /// Tests sharing <see cref="AppFixture"/>; they never run in parallel with each other.
    /// </summary>
    [CollectionDefinition(Name)]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
        public const string Name = "App";
    }
}
