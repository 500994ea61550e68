// Part of the plain stand-in for Android, which can't be had here: the context every app component works through.
// Receivers registered through any context are kept for the whole process; a broadcast runs each matching
// receiver's OnReceive on the main thread, in order. A broadcast that names a receiver type (an app receiver
// declared by type) goes to a new receiver of that type instead.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Locations;
using Android.OS;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string AppOpsService = "appops";

        public const string BluetoothService = "bluetooth";

        public const string LocationService = "location";

        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers =
            new List<(BroadcastReceiver, IntentFilter)>();

        public Context()
        {
        }

        protected Context(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets the application's context.
        /// </summary>
        public virtual Context ApplicationContext => Application.Context;

        /// <summary>
        /// Gets a system service by its name; null for a service the stand-in does not have.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AppOpsService:
                    return AppOpsManager.Instance;
                case BluetoothService:
                    return BluetoothManager.Instance;
                case InputMethodService:
                    return Android.Views.InputMethods.InputMethodManager.Instance;
                case LocationService:
                    return LocationManager.Instance;
                default:
                    return null;
            }
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add((receiver, filter));
            }

            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                Receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        /// <summary>
        /// Delivers the intent, on the main thread, to a new receiver of the type it names, or else to each receiver
        /// registered for its action.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                List<BroadcastReceiver> receivers;
                if (intent.Component != null)
                {
                    receivers = new List<BroadcastReceiver> { (BroadcastReceiver)Activator.CreateInstance(intent.Component) };
                }
                else
                {
                    lock (Receivers)
                    {
                        receivers = Receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
                    }
                }

                foreach (var receiver in receivers)
                {
                    receiver.OnReceive(this, intent);
                }
            });
        }
    }
}
