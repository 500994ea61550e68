/*
 * Connection contract for a Bluetooth device: connect by address, write bytes, disconnect, and
 * observe data and state changes through events.
 */
using System;
using System.Threading.Tasks;

namespace SELVEREN.Common.Android
{
    public interface IBluetoothDataProvider
    {
        event EventHandler<DataAvailableArgs> DataAvailable;

        event EventHandler<BluetoothStateChangeEventArgs> StateChanged;

        BluetoothState State { get; }

        Task Connect(string address);

        void Disconnect();

        void Write(byte[] data);
    }
}
