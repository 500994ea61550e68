/*
 * Holds the shared log tag and the RFCOMM service UUID used when creating sockets.
 */
using Java.Util;

namespace SELVEREN.Common.Android
{
    public static class BluetoothConstants
    {
        public const string TAG = "BluetoothDataProvider";
        public static UUID SerialPortUUID = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
    }
}
