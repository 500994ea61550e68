/*
 * Supplies the Android answers to the app's platform questions: fixed titles and text, Droid as
 * the platform, and services that are either fetched from the container given to Load or built
 * fresh on each read. Load must run first, because DeviceManager, SerialPortProvider and
 * SocketProvider read Ioc, which is null until then. Elevated restart is not supported, and both
 * web view checks simply report true.
 */
using Geode.Core.IoC;
using Geode.Core.Model;
using Geode.Core.Services;
using Geode.Droid.GeodeService;
using Geode.Droid.Services;
using Geode.Droid.ViewModels;
using SELVEREN.Common.Android.IO.Ports;
using SELVEREN.Common.Core.IO;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;
using GARRINIX;
using Microsoft.Maui.ApplicationModel;
using Mvvm.Core;
using System;
using System.Threading.Tasks;

namespace Geode.Droid
{
    public class DroidPlatformServices : IGeodePlatformServices
    {
        #region Properties
        public IApplication App => this;
        public string Company => "Contoso Instruments";
        public string CompanyWebsite => "contoso.example";
        /// <summary>
        /// The year is taken at each read.
        /// </summary>
        public string Copyright => $"Copyright ©{DateTime.Now.Year}, All Rights Reserved";
        public string Description => "Geode Connect Android";
        public IDeviceManager DeviceManager => Ioc.Get<DroidDeviceManager>();
        public IAppServiceContainer Ioc { get; private set; } = null!;
        public bool IsAdmin => false;
        /// <summary>
        /// Locations and LogProvider build a new object on each read, so callers never share one
        /// instance.
        /// </summary>
        public ILocations Locations => new DroidLocations();
        public IViewModelLocator Locator => null!;
        public ILoggerProvider LogProvider => new DroidLoggerProvider();
        public PlatformType Platform => PlatformType.Droid;
        public ISmartSerialPortProvider SerialPortProvider => Ioc.Get<SmartSerialPortProvider>();
        public ISocketProvider SocketProvider => new SocketProvider(Ioc.Get<ILogger>());
        public string Title => "Geode Connect";
        public string Version => VersionTracking.CurrentVersion;
        #endregion Properties
        #region Methods
        public bool AttemptWebViewDependenciesInstall(bool silentInstall, Func<ScreenChangeMessage> showWebView = null) => true;
        /// <summary>
        /// Both methods queue the action on the main thread and return without waiting;
        /// InvokeOnUIAsync is the one to await for a result.
        /// </summary>
        public void BeginInvokeOnUI(Action action) => MainThread.BeginInvokeOnMainThread(action);
        public bool EnsureWebviewDepencenciesAvailable(Action callback = null) => true;
        public void InvokeOnUI(Action action) => MainThread.BeginInvokeOnMainThread(action);
        public Task<T> InvokeOnUIAsync<T>(Func<T> action) => MainThread.InvokeOnMainThreadAsync(action);
        /// <summary>
        /// Stores the container as Ioc before registering the platform services, so the
        /// container-backed properties work from here on.
        /// </summary>
        public void Load(IAppServiceRegistrar iocContainer)
        {
            Ioc = iocContainer;
            iocContainer.Register<IViewNavigation, ViewNavigation>(true);
            iocContainer.Register<IGeodeServiceProvider, GeodeServiceProvider>(true);
            iocContainer.Register<IMockLocationProvider, MockLocationProvider>(true);
            iocContainer.Register<IUserIdProvider, DroidUserIdProvider>(true);
            iocContainer.Register<IAnalytics, DroidAppCenterAnalytics>(true);
            iocContainer.Register<IFileExportService, DroidFileExportService>(true);
            iocContainer.Register<IFilePickerService, DroidFilePickerService>(true);
        }
        public bool RestartElevated(params string[] args)
        {
            throw new NotSupportedException();
        }
    }
    #endregion Methods
}
