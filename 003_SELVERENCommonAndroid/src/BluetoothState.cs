/*
 * Connection states reported by BluetoothDataProvider through StateChanged, where None follows a
 * disconnect.
 */
namespace SELVEREN.Common.Android
{
    public enum BluetoothState
    {
        None,
        Failed,
        Connecting,
        Connected
    }
}
