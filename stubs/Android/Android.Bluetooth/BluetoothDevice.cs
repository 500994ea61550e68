// Part of the plain stand-in for Android, which can't be had here: a remote Bluetooth device, reached through the
// TCP port on 127.0.0.1 that the Bluetooth setting gives it (see BluetoothAdapter).
using Android.App;
using Android.Content;
using Java.Util;

namespace Android.Bluetooth
{
    public sealed class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string name, string address, int? port, Bond bondState)
        {
            Name = name;
            Address = address;
            Port = port;
            BondState = bondState;
        }

        public string Name { get; }

        public string Address { get; }

        public Bond BondState { get; private set; }

        internal int? Port { get; set; }

        /// <summary>
        /// Bonds the device (the user accepts the pairing) and broadcasts the change.
        /// </summary>
        public bool CreateBond()
        {
            BondState = Bond.Bonded;
            Application.Context.SendBroadcast(new Intent(ActionBondStateChanged).PutExtra(ExtraDevice, this));
            return true;
        }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this);

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this);
    }

    /// <summary>
    /// A device's bond state.
    /// </summary>
    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12
    }
}
