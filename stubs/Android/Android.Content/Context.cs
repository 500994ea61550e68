// Part of the plain stand-in for Android, which can't be had here: the context every app component works through.
// Receivers registered through any context are kept for the whole process; a broadcast runs each matching
// receiver's OnReceive on the main thread, in order.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.OS;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";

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
            if (name == InputMethodService)
            {
                return Android.Views.InputMethods.InputMethodManager.Instance;
            }

            return name == BluetoothService ? BluetoothManager.Instance : null;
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
        /// Delivers the intent to each receiver registered for its action, on the main thread.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                List<BroadcastReceiver> receivers;
                lock (Receivers)
                {
                    receivers = Receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
                }

                foreach (var receiver in receivers)
                {
                    receiver.OnReceive(this, intent);
                }
            });
        }
    }
}
