using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AsyncAwaitBestPractices;
using Geode.Core;
using Geode.Core.IoC;
using Geode.Core.ViewModel;
using Geode.Droid.Fragments;
using Geode.Droid.ViewModels;
using SELVEREN.Common.Logging;
using Mvvm.Core;
using Exception = System.Exception;

#pragma warning disable 1591

namespace Geode.Droid
{
    [Application]
    public class App : Application, Application.IActivityLifecycleCallbacks
    {
        private ILogger _logger;

        private IMockLocationProvider _mockLocationProvider;

        private DroidNotificationCenter _notificationCenter;

        private static App instance;

        public App(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {

        }

        public static Activity CurrentActivity { get; private set; }

        public static IAppServiceContainer IoC { get; private set; }

        public static Context GetContext() => instance;

        private void Initialize()
        {
            // Geode.Core initialization
            IoC = MainModule.Initialize(new DroidPlatformServices());
            RegisterMenu(IoC.Get<IMenuService>());
            _logger = IoC.Get<ILogger>();

            // Setup global error handling
            SafeFireAndForgetExtensions.Initialize(false);
            SafeFireAndForgetExtensions.SetDefaultExceptionHandling(e =>
                {
                    // With no logger, the error is dropped rather than thrown inside the handler.
                    _logger?.Error(e.Message, e);
                });

            // User notifications reach the user from the start on, the mock location provider's
            // warning among them.
            _notificationCenter = new DroidNotificationCenter();

            // Initialize Mock Location Provider
            _mockLocationProvider = IoC.Get<IMockLocationProvider>();
        }

        /// <summary>
        /// The screens the app shows from its menu.
        /// </summary>
        private void RegisterMenu(IMenuService menu)
        {
            menu.RegisterMenuItem(_ => ShowDeviceSetup(), MenuItem.DeviceSetup,
                GetString(Resource.String.menu_device_setup), GeodeIcon.Receiver);
            menu.RegisterMenuItem(_ => new ConfigureReceiverMessage(), MenuItem.Config,
                GetString(Resource.String.menu_receiver_settings), GeodeIcon.Receiver);
            menu.RegisterMenuItem(_ => new AppSettingsMessage(), MenuItem.AppSettings,
                GetString(Resource.String.menu_app_settings), GeodeIcon.Settings);
            menu.RegisterMenuItem(_ => new ConfigureTcpServerMessage(), MenuItem.ConfigureTcpServer,
                GetString(Resource.String.menu_tcp_server), GeodeIcon.NetworkRtk);
            menu.RegisterMenuItem(_ => ShowFragment(new LocationInfoFragment()), nameof(LocationInfoFragment),
                GetString(Resource.String.menu_location_info), GeodeIcon.CpsSingle);
            menu.RegisterMenuItem(_ => ShowFragment(new SkyplotFragment()), nameof(SkyplotFragment),
                GetString(Resource.String.menu_skyplot), GeodeIcon.Gnss);
            menu.RegisterMenuItem(_ => ShowFragment(new WaypointsFragment()), nameof(WaypointsFragment),
                GetString(Resource.String.menu_waypoints), GeodeIcon.Task);
            menu.RegisterMenuItem(_ => ShowFragment(new ConsoleFragment()), nameof(ConsoleFragment),
                GetString(Resource.String.menu_terminal), GeodeIcon.Receiver);
        }

        /// <summary>
        /// Shows the device setup screen with the configured device, so another device can be chosen. The main view
        /// model shows the screen itself, so there is no message to show.
        /// </summary>
        private static ScreenChangeMessage ShowDeviceSetup()
        {
            IoC.Get<MainViewModel>().ShowDeviceSetupScreen(false);
            return null;
        }

        /// <summary>
        /// Shows a screen whose view model has no screen message for the view host: its fragment replaces the
        /// fragment container's content on the back stack, so back pops it. There is no message to show.
        /// </summary>
        private static ScreenChangeMessage ShowFragment(AndroidX.Fragment.App.Fragment fragment)
        {
            ((AppCompatActivity)CurrentActivity).SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.fragmentContainer, fragment)
                .AddToBackStack(null)
                .Commit();
            return null;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // Set on create, start and resume but never cleared, so a destroyed activity can
            // remain here.
            CurrentActivity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {

        }

        public void OnActivityPaused(Activity activity)
        {

        }

        public void OnActivityResumed(Activity activity)
        {
            CurrentActivity = activity;
        }
             
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {

        }
             
        public void OnActivityStarted(Activity activity)
        {
            CurrentActivity = activity;
        }
             
        public void OnActivityStopped(Activity activity)
        {

        }

        public override void OnCreate()
        {
            RegisterActivityLifecycleCallbacks(this);
            // Until this line runs, GetContext returns null.
            instance = this;

            // IoC and the logger are set before OnCreate returns, so later activities can rely on
            // them.
            Initialize();
            base.OnCreate();
        }
    }
}
