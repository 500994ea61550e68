using System;
using Geode.Core.Model;
using Geode.Core.Services;
using Geode.Core.ViewModel;
using Geode.Core.ViewModel.Profiles;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using Mvvm.Core;
using Mvvm.Core.Notification;
using SimpleInjector;

namespace Geode.Core.IoC
{
    /// <summary>
    /// The start of Geode.Core: builds the container, registers every service the view models ask
    /// for, lets the platform register its own and starts analytics. Call it once, before anything
    /// is resolved.
    /// </summary>
    public static class MainModule
    {
        /// <summary>
        /// Builds the app's container for the given platform and returns it.
        /// </summary>
        public static IAppServiceContainer Initialize(IGeodePlatformServices platform)
        {
            var container = new Container();

            // The platform overrides the defaults registered here; view models, receivers and the
            // platform's own classes resolve without registration; and the container never
            // verifies itself, so disposable transients (the receivers) and singletons holding
            // transients are accepted.
            container.Options.AllowOverridingRegistrations = true;
            container.Options.ResolveUnregisteredConcreteTypes = true;
            container.Options.EnableAutoVerification = false;
            container.Options.SuppressLifestyleMismatchVerification = true;

            var ioc = new AppServiceContainer(container);

            // View models raise their changes through it, so it is set before any is created.
            System.Mvvm.Current = platform.App;

            // GARRINIX's toasts and user notices reach the user through Mvvm.Core's hub.
            NotificationHelper.SendToast = (sender, e) => ToastNotification.Send(e.Message, e.Caption, ToSeverity(e.Severity));
            NotificationHelper.SendUser = (sender, e) =>
                UserNotification.Send(e.Message, e.Caption, ToSeverity(e.Severity), NotificationPriority.Normal);

            RegisterServices(container, ioc, platform);

            // Registrations close with the first resolve, so the platform registers first.
            platform.Load(ioc);

            // The locator answers screen requests from its construction on.
            container.GetInstance<IViewModelLocator>();
            container.GetInstance<IAnalytics>().Initialize();

            return ioc;
        }

        /// <summary>
        /// GARRINIX's severities bear the names of Mvvm.Core's, at other values.
        /// </summary>
        private static NotificationSeverity ToSeverity(Severity severity)
        {
            return (NotificationSeverity) Enum.Parse(typeof(NotificationSeverity), severity.ToString());
        }

        /// <summary>
        /// HemisphereReceiver is registered by the host itself; the terminal receiver comes last,
        /// taking any data no other receiver recognises.
        /// </summary>
        private static void RegisterReceivers(GnssReceiverHost receiverHost)
        {
            receiverHost.RegisterReceiver<TerminalReceiver>(true);
        }

        /// <summary>
        /// The platform's members that need its container are only read when first resolved, after
        /// Load.
        /// </summary>
        private static void RegisterServices(Container container, AppServiceContainer ioc, IGeodePlatformServices platform)
        {
            var loggerProvider = platform.LogProvider;

            container.RegisterInstance(platform);
            container.RegisterInstance(platform.App);
            container.RegisterInstance<IAppServiceContainer>(ioc);
            container.RegisterInstance<IAppServiceProvider>(ioc);
            container.RegisterInstance(loggerProvider);

            // Each consumer gets the logger type the provider picks for it, one instance per type.
            container.RegisterConditional(typeof(ILogger),
                context => loggerProvider.GetLoggerType(context.Consumer?.ImplementationType ?? typeof(MainModule)),
                Lifestyle.Singleton, context => true);
            container.Register(() => container.GetInstance<ILogger>().ToMvvmLogger(), Lifestyle.Singleton);

            container.Register(() => platform.Locations, Lifestyle.Singleton);
            container.Register(() => platform.SerialPortProvider, Lifestyle.Singleton);
            container.Register(() => platform.SocketProvider, Lifestyle.Singleton);

            container.Register<IStorageManager, StorageManager>(Lifestyle.Singleton);
            container.Register(() => container.GetInstance<IStorageManager>().Local, Lifestyle.Singleton);
            container.Register<ISettingStore>(() => container.GetInstance<IDataStorage>(), Lifestyle.Singleton);
            container.Register(() => AppSettings.Get(container.GetInstance<IStorageManager>()), Lifestyle.Singleton);

            container.Register<IGnssReceiverHost, GnssReceiverHost>(Lifestyle.Singleton);
            container.RegisterInitializer<GnssReceiverHost>(RegisterReceivers);
            container.Register(() => platform.DeviceManager, Lifestyle.Singleton);
            container.Register<ITcpServerService, TcpServerService>(Lifestyle.Singleton);

            container.Register<IMenuService, MenuService>(Lifestyle.Singleton);
            container.Register<ICommandManager, DefaultCommandManager>(Lifestyle.Singleton);
            container.Register<IAnalytics, DebugAnalytics>(Lifestyle.Singleton);
            container.Register<IViewModelLocator>(() => platform.Locator ?? new ViewModelLocator(ioc), Lifestyle.Singleton);

            // ConfigureReceiverViewModel subscribes to the profiles' ProfileApplied, so there is
            // one of each; every other view model is created anew.
            container.Register<MainViewModel>(Lifestyle.Singleton);
            // The TCP server follows the receiver from the main screen on: the device manager it
            // needs can only be made then (on Android, it needs the activity).
            container.RegisterInitializer<MainViewModel>(_ => container.GetInstance<ITcpServerService>());
            container.Register<ManageProfilesViewModel>(Lifestyle.Singleton);
        }
    }
}
