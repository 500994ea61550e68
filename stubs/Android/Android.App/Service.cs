// Part of the plain stand-in for Android, which can't be had here: a service, an app component without a screen.
// As on Android, one service of each type runs at a time, created (OnCreate) by the first start or binding and
// destroyed (OnDestroy) once it is neither started nor bound; all of it on the main thread. A service's binder
// comes from its first OnBind and is handed to every client; each client gets it in a main-thread message of its
// own. A foreground service's notification is posted until StopForeground removes it or the service is destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;

namespace Android.App
{
    public abstract class Service : Context
    {
        private static readonly Dictionary<Type, Service> Running = new Dictionary<Type, Service>();

        private readonly List<IServiceConnection> _connections = new List<IServiceConnection>();
        private IBinder _binder;
        private bool _started;
        private int _lastStartId;
        private int? _foregroundId;

        public virtual void OnCreate()
        {
        }

        /// <summary>
        /// Gives the binder clients use; called on the first binding.
        /// </summary>
        public abstract IBinder OnBind(Intent intent);

        /// <summary>
        /// Called for each start of the service.
        /// </summary>
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Makes the service a foreground one, posting its notification under the id.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            _foregroundId = id;
            NotificationManagerCompat.Notify(id, notification);
        }

        public void StartForeground(int id, Notification notification, ForegroundService foregroundServiceType)
        {
            StartForeground(id, notification);
        }

        /// <summary>
        /// Ends the foreground state, removing its notification if asked.
        /// </summary>
        public void StopForeground(bool removeNotification)
        {
            if (removeNotification && _foregroundId is int id)
            {
                NotificationManagerCompat.Cancel(id);
            }

            _foregroundId = null;
        }

        /// <summary>
        /// Stops the service, later on the main thread; it is destroyed once no client is bound to it.
        /// </summary>
        public void StopSelf()
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                _started = false;
                DestroyIfUnused();
            });
        }

        internal static void Start(Intent intent)
        {
            var service = GetOrCreate(intent.Component);
            service._started = true;
            service.OnStartCommand(intent, 0, ++service._lastStartId);
        }

        internal static void Bind(Intent intent, IServiceConnection conn, Bind flags)
        {
            if (!Running.TryGetValue(intent.Component, out var service) && !flags.HasFlag(Content.Bind.AutoCreate))
            {
                return;
            }

            service ??= GetOrCreate(intent.Component);
            service._binder ??= service.OnBind(intent);
            service._connections.Add(conn);
            var name = new ComponentName(service.PackageName, intent.Component.FullName);
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (service._connections.Contains(conn) && service._binder != null)
                {
                    conn.OnServiceConnected(name, service._binder);
                }
            });
        }

        internal static void Unbind(IServiceConnection conn)
        {
            foreach (var service in Running.Values.Where(s => s._connections.Remove(conn)).ToList())
            {
                service.DestroyIfUnused();
            }
        }

        private static Service GetOrCreate(Type type)
        {
            if (!Running.TryGetValue(type, out var service))
            {
                service = (Service)Activator.CreateInstance(type);
                Running[type] = service;
                service.OnCreate();
            }

            return service;
        }

        private void DestroyIfUnused()
        {
            if (_started || _connections.Count > 0 || !Running.TryGetValue(GetType(), out var running) || running != this)
            {
                return;
            }

            Running.Remove(GetType());
            StopForeground(true);
            OnDestroy();
        }
    }

    /// <summary>
    /// How a start reaches OnStartCommand; the stand-in never redelivers or retries a start.
    /// </summary>
    [Flags]
    public enum StartCommandFlags
    {
    }

    /// <summary>
    /// What OnStartCommand asks of the system if the service's process is killed.
    /// </summary>
    public enum StartCommandResult
    {
        Sticky = 1
    }
}
