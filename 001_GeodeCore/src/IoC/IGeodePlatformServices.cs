using System;
using Geode.Core.Model;
using SELVEREN.Common.Core.IO;
using SELVEREN.Common.IO.Ports;
using Mvvm.Core;

namespace Geode.Core.IoC
{
    /// <summary>
    /// What a platform gives the app at start: the application itself, its device manager, folders,
    /// loggers and ports. MainModule registers these and then lets the platform register its own
    /// services through Load.
    /// </summary>
    public interface IGeodePlatformServices : IApplication
    {
        /// <summary>
        /// The application MainModule sets as System.Mvvm.Current.
        /// </summary>
        IApplication App { get; }

        /// <summary>
        /// The platform's device manager; read once, after Load.
        /// </summary>
        IDeviceManager DeviceManager { get; }

        ILocations Locations { get; }

        /// <summary>
        /// The view model locator, or null for the default ViewModelLocator.
        /// </summary>
        IViewModelLocator Locator { get; }

        ILoggerProvider LogProvider { get; }

        PlatformType Platform { get; }

        ISmartSerialPortProvider SerialPortProvider { get; }

        ISocketProvider SocketProvider { get; }

        bool AttemptWebViewDependenciesInstall(bool silentInstall, Func<ScreenChangeMessage> showWebView = null);

        bool EnsureWebviewDepencenciesAvailable(Action callback = null);

        /// <summary>
        /// Registers the platform's own services, overriding defaults. Called before anything is
        /// resolved from the container.
        /// </summary>
        void Load(IAppServiceRegistrar registrar);
    }
}
