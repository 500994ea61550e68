// Part of the plain stand-in for Android, which can't be had here: how a context starts the app's components.
// Activities and services are created from the intents that name them, on the main thread, as Android does. The
// device has no other apps: an intent that names no component of the app reaches only the system's own screens
// (the share chooser, Settings pages, the Bluetooth prompt), which the stand-in does not show but records in
// StartedOutsideApp; any other such intent finds no activity.
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    public partial class Context
    {
        private static readonly List<Intent> OutsideIntents = new List<Intent>();

        /// <summary>
        /// Gets the app's package name: the stand-in names the package after the assembly of the app's
        /// <see cref="Application"/> class, in lower case.
        /// </summary>
        public virtual string PackageName => Application.Context.GetType().Assembly.GetName().Name.ToLowerInvariant();

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        /// <summary>
        /// Gets the stand-in's record of the screens outside the app that were started (system screens, which it
        /// does not show), oldest first.
        /// </summary>
        public static IReadOnlyList<Intent> StartedOutsideApp
        {
            get
            {
                lock (OutsideIntents)
                {
                    return OutsideIntents.ToArray();
                }
            }
        }

        /// <summary>
        /// Starts the activity the intent names, later on the main thread; a system screen is only recorded in
        /// <see cref="StartedOutsideApp"/>.
        /// </summary>
        /// <exception cref="ActivityNotFoundException">No activity on the device answers the intent.</exception>
        public virtual void StartActivity(Intent intent)
        {
            if (intent.Component != null)
            {
                new Handler(Looper.MainLooper).Post(() => Activity.Launch(intent));
                return;
            }

            if (intent.ResolveActivity(PackageManager) == null)
            {
                throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            }

            lock (OutsideIntents)
            {
                OutsideIntents.Add(intent);
            }
        }

        /// <summary>
        /// Starts the service the intent names, later on the main thread: created once, then given each start
        /// through OnStartCommand.
        /// </summary>
        public virtual ComponentName StartService(Intent service)
        {
            new Handler(Looper.MainLooper).Post(() => App.Service.Start(service));
            return new ComponentName(PackageName, service.Component.FullName);
        }

        /// <summary>
        /// Binds the service the intent names: later on the main thread the service is created if needed (with
        /// <see cref="Bind.AutoCreate"/>) and bound, and in a message after that the connection gets its binder.
        /// </summary>
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            new Handler(Looper.MainLooper).Post(() => App.Service.Bind(service, conn, flags));
            return true;
        }

        /// <summary>
        /// Unbinds the connection, later on the main thread; as on Android, the connection hears nothing of it. A
        /// service that is neither started nor bound any longer is destroyed.
        /// </summary>
        public virtual void UnbindService(IServiceConnection conn)
        {
            new Handler(Looper.MainLooper).Post(() => App.Service.Unbind(conn));
        }
    }
}
