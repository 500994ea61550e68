/*
 * Describes a device reported by BluetoothBroadcastReceiver, with IsPaired true when the device
 * was bonded at that moment. A null device throws ArgumentNullException, while a null receiver is
 * accepted.
 */
using System;
using Android.Bluetooth;

namespace SELVEREN.Common.Android
{
    public class BluetoothDeviceEventArgs : EventArgs
    {
        public BluetoothDeviceEventArgs(BluetoothBroadcastReceiver broadcastReceiver, BluetoothDevice device, bool isPaired = false)
        {
            BroadcastReceiver = broadcastReceiver;
            Device = device ?? throw new ArgumentNullException(nameof(device));
            IsPaired = isPaired;
        }

        public BluetoothBroadcastReceiver BroadcastReceiver { get; }
        public BluetoothDevice Device { get; }
        public bool IsPaired { get; }
    }
}
