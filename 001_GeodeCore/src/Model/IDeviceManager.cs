/*
 * Declares what a device manager offers: a synchronous serial scan that returns a list and an
 * asynchronous Bluetooth scan that returns a task, with events that report devices as they are
 * detected. It also covers pairing, port setup, repair and unpairing of a chosen device, and
 * opening and closing a connection, with CurrentGnssDataProvider and change events for the
 * provider in use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;

namespace Geode.Core.Model
{
    /// <summary>
    /// Finds, pairs and sets up receivers and owns the connection to the current one (see
    /// DeviceManagerBase).
    /// </summary>
    public interface IDeviceManager
    {
        ISerialGnssDataProvider CurrentGnssDataProvider { get; }

        ILogger Logger { get; }

        IGnssReceiverHost ReceiverHost { get; }

        ISmartSerialPortProvider SerialPortProvider { get; }

        bool AreDevicesEqual(IConnectedDevice device1, IConnectedDevice device2);

        void CloseConnection();

        ISerialGnssDataProvider OpenConnection(IConnectedDevice device);

        void AbortPendingDiscoveries();

        string ConfigureBluetoothSerialPort(IConnectedDevice device);

        Task<IList<IConnectedDevice>> DiscoverBluetoothDevices();

        IList<IConnectedDevice> DiscoverSerialDevices();

        IList<string> GetSerialPortNames();

        /// <summary>
        /// The result is nullable, so callers must handle null as well as true and false.
        /// </summary>
        bool? IsBluetoothSerial(string portName);

        bool PairDevice(IConnectedDevice device, string pin);

        IDeviceInfo Repair(IConnectedDevice deviceInfo);

        bool RepairSupported();

        void SetupConnectedDevice(IConnectedDevice device);

        /// <summary>
        /// Without removePort the call passes false.
        /// </summary>
        bool Unpair(IConnectedDevice device, bool removePort = false);

        event EventHandler<ConnectedDeviceEventArgs> AsyncBluetoothDeviceDetected;

        event EventHandler<ConnectedDeviceEventArgs> AsyncSerialDeviceDetected;

        event EventHandler<int> BaudRateChanged;

        event EventHandler<bool> CurrentDataProviderIsEnabledChanged;

        event EventHandler CurrentGnssDataProviderChanged;
    }
}
