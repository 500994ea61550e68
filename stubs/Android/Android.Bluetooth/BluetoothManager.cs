// Part of the plain stand-in for Android, which can't be had here: the Bluetooth system service.
namespace Android.Bluetooth
{
    public sealed class BluetoothManager : Java.Lang.Object
    {
        internal static readonly BluetoothManager Instance = new BluetoothManager();

        private BluetoothManager()
        {
        }

        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }
}
