using System;
using System.Threading.Tasks;
using GARRINIX.Tests.Helpers;
using GARRINIX.Tests.Ntrip;
using Geode.Core.IoC;
using Geode.Core.Model;
using Geode.Core.Services;
using Mvvm.Core;
using Mvvm.Core.Tests.Helpers;
using SELVEREN.Common.Core.IO;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the platform MainModule starts the app on (DroidPlatformServices in the app). It
    /// gives the <see cref="TestDeviceManager"/> over the <see cref="TestPortProvider"/>, folders
    /// under a temporary folder, silent loggers and loopback sockets, and registers a view host
    /// showing into a <see cref="Presenter"/> and the test file services. The UI thread is
    /// whichever thread asks, so UI work runs inline before the call returns.
    /// </summary>
    public class TestPlatformServices : IGeodePlatformServices, ILoggerProvider
    {
        public IApplication App => this;
        public string Company => "Geode.Core tests";
        public string CompanyWebsite => "localhost";
        public string Copyright => string.Empty;
        public string Description => "Geode.Core tests";
        public IDeviceManager DeviceManager => Ioc.Get<TestDeviceManager>();
        public IAppServiceContainer Ioc { get; private set; }
        public bool IsAdmin => false;
        public ILocations Locations { get; } = new TestLocations();
        public IViewModelLocator Locator => null;
        public ILoggerProvider LogProvider => this;
        public PlatformType Platform => PlatformType.Droid;

        /// <summary>
        /// The serial port provider, handing out the port the test set.
        /// </summary>
        public TestPortProvider Ports { get; } = new TestPortProvider();

        /// <summary>
        /// The presenter the view host shows its views into.
        /// </summary>
        public Presenter Presenter { get; } = new Presenter();

        public ISmartSerialPortProvider SerialPortProvider => Ports;
        public ISocketProvider SocketProvider => new LoopbackSocketProvider();
        public string Title => "Geode.Core tests";
        public string Version => "1.0";

        public bool AttemptWebViewDependenciesInstall(bool silentInstall, Func<ScreenChangeMessage> showWebView = null) => true;
        public void BeginInvokeOnUI(Action action) => action();
        public bool EnsureWebviewDepencenciesAvailable(Action callback = null) => true;
        public ILogger GetLogger(Type type) => NullLogger.Instance;
        public ILogger GetLogger(string name) => NullLogger.Instance;
        public Type GetLoggerType(Type requestingType) => typeof(NullLogger);
        public void InvokeOnUI(Action action) => action();
        public Task<T> InvokeOnUIAsync<T>(Func<T> action) => Task.FromResult(action());

        public void Load(IAppServiceRegistrar registrar)
        {
            Ioc = registrar;
            registrar.Register<IViewFactory, TestViewFactory>(true);
            registrar.Register<IViewPresenter>(() => Presenter, true);
            registrar.Register<IViewNavigation, ViewHost>(true);
            registrar.Register<IFileExportService, TestFileExportService>(true);
            registrar.Register<IFilePickerService, TestFilePickerService>(true);
        }

        public bool RestartElevated(params string[] args) => false;
    }
}
