using System;
using System.Threading;
using GARRINIX.Devices;
using GARRINIX.Positioning;
using GARRINIX.Tests.Helpers;
using Geode.Core.IoC;
using Geode.Core.Model;
using Geode.Core.Services;
using Geode.Core.ViewModel;
using Geode.Core.ViewModel.Profiles;
using Mvvm.Core;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;
using Xunit;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// One app for every test that needs the process-wide <see cref="System.Mvvm.Current"/> and the
    /// static hubs, joined as MainModule and the platform join it: storage in a temporary folder,
    /// the app settings read from it, a receiver host with the Hemisphere (Geode) receiver, a device
    /// manager connecting through a <see cref="TestSerialPort"/>, the TCP server service, and a view
    /// host that shows every screen message's view model (resolved through the view model
    /// locator) into a <see cref="TestPresenter"/>.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private readonly ViewModelLocator _locator;
        private readonly TestPortProvider _ports = new TestPortProvider();
        private readonly TestPresenter _presenter = new TestPresenter();
        private readonly GnssReceiverHost _receiverHost;
        private readonly TcpServerService _tcpServer;
        private DateTime _clock = new DateTime(2024, 3, 7, 9, 5, 0, DateTimeKind.Utc);

        public AppFixture()
        {
            Locations = new TestLocations();
            Storage = new StorageManager(Locations, NullLogger.Instance);
            Settings = AppSettings.Get(Storage);
            _receiverHost = new GnssReceiverHost(new TestServiceProvider(), NullLogger.Instance);
            DeviceManager = new TestDeviceManager(_ports, _receiverHost, NullLogger.Instance, Settings);
            _tcpServer = new TcpServerService(Settings, Storage, DeviceManager, NullLogger.Instance);
            Notifications = new NotificationRecorder();

            Container = new TestContainer();
            var application = new TestApplication(Container);
            System.Mvvm.Current = application;

            var log = NullLogger.Instance.ToMvvmLogger();
            Container.Register<IApplication>(application);
            Container.Register<ILogger>(NullLogger.Instance);
            Container.Register<ILog>(log);
            Container.Register<ILocations>(Locations);
            Container.Register<IStorageManager>(Storage);
            Container.Register<IDataStorage>(Storage.Local);
            Container.Register<AppSettings>(Settings);
            Container.Register<IGnssReceiverHost>(_receiverHost);
            Container.Register<ISmartSerialPortProvider>(_ports);
            Container.Register<IDeviceManager>(DeviceManager);
            Container.Register<ITcpServerService>(_tcpServer);
            Container.Register<IAnalytics>(new DebugAnalytics());
            Container.Register<IFileExportService>(new TestFileExportService(Locations));
            Container.Register<IFilePickerService>(FilePicker);
            Container.Register<ICommandManager>(new DefaultCommandManager());
            Container.RegisterSingle<MenuService>();
            Container.Register<IMenuService>(Container.Get<MenuService>());
            Container.RegisterSingle<MainViewModel>();
            Container.RegisterSingle<ManageProfilesViewModel>();

            _locator = new ViewModelLocator(Container);
            Container.Register<IViewModelLocator>(_locator);
            ViewHost = new ViewHost(new TestViewFactory(), _presenter, _locator, log);
            Container.Register<IViewNavigation>(ViewHost);
        }

        public TestContainer Container { get; }

        public TestDeviceManager DeviceManager { get; }

        public TestFilePickerService FilePicker { get; } = new TestFilePickerService();

        public TestLocations Locations { get; }

        public NotificationRecorder Notifications { get; }

        /// <summary>
        /// The port of the last connection, or null before the first.
        /// </summary>
        public TestSerialPort Port => _ports.Port;

        public AppSettings Settings { get; }

        public StorageManager Storage { get; }

        public ViewHost ViewHost { get; }

        /// <summary>
        /// The view model of the screen the view host is showing, or null when none is.
        /// </summary>
        public object CurrentViewModel => (_presenter.Content as IView)?.DataContext;

        /// <summary>
        /// Connects the Geode on a new test port, as the app does when the user picks the device
        /// (<see cref="DeviceManagerBase.OpenConnection"/>), replacing any current connection. It
        /// connects outside the test's synchronization context, as the app connects off its UI
        /// thread: the receiver's polling loops started there run on after the test, and xunit
        /// waits for those a test's context starts.
        /// </summary>
        /// <returns>The new port, answering as a Geode.</returns>
        public TestSerialPort Connect()
        {
            var port = new TestSerialPort().AnswerAsGeode();
            _ports.Port = port;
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
        /// Pushes one epoch with a GPS fix at the given place into the connected port, then the
        /// next epoch's that closes it, and waits until the receiver reports the position.
        /// </summary>
        /// <returns>The position, or null when the receiver did not report it within 5 s.</returns>
        public GnssPosition PushFix(double latitude, double longitude, double altitude = 100)
        {
            var time = _clock;
            _clock = _clock.AddSeconds(2);
            Port.Push(GeodeScripts.Epoch(time, latitude, longitude, altitude) +
                      GeodeScripts.Epoch(time.AddSeconds(1), latitude, longitude, altitude));

            GnssPosition position = null;
            var reported = Poll.Until(() => (position = _receiverHost.Current?.Position) != null &&
                                            Math.Abs(position.Latitude - latitude) < 1e-5 &&
                                            Math.Abs(position.Longitude - longitude) < 1e-5);
            return reported ? position : null;
        }

        public void Dispose()
        {
            DeviceManager.CloseConnection();
            _tcpServer.Dispose();
            Notifications.Dispose();
            _locator.Dispose();
            System.Mvvm.Current = null;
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
