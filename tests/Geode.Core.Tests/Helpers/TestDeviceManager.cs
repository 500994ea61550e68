using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Tests.Helpers;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the platform device manager (DroidDeviceManager in the app), resolved by the
    /// container as the app resolves its own. Connecting, and the check for Geode upgrades that
    /// follows, go through <see cref="DeviceManagerBase"/> as in the app; there is no discovery or
    /// pairing, so the tests connect the one <see cref="TestDevice"/> directly.
    /// </summary>
    public class TestDeviceManager : DeviceManagerBase
    {
        public TestDeviceManager(ISmartSerialPortProvider ports, IGnssReceiverHost receiverHost, ILogger logger, AppSettings settings)
            : base(ports, receiverHost, logger, settings)
        {
        }

        public override void AbortPendingDiscoveries()
        {
        }

        public override string ConfigureBluetoothSerialPort(IConnectedDevice device) => throw new NotSupportedException();

        public override Task<IList<IConnectedDevice>> DiscoverBluetoothDevices() => throw new NotSupportedException();

        public override IList<IConnectedDevice> DiscoverSerialDevices() => throw new NotSupportedException();

        public override IList<string> GetSerialPortNames() => throw new NotSupportedException();

        public override bool? IsBluetoothSerial(string portName) => throw new NotSupportedException();

        public override bool PairDevice(IConnectedDevice device, string pin) => throw new NotSupportedException();

        public override IDeviceInfo Repair(IConnectedDevice deviceInfo) => throw new NotSupportedException();

        public override void SetupConnectedDevice(IConnectedDevice device) => throw new NotSupportedException();

        public override bool Unpair(IConnectedDevice device, bool removePort = false) => throw new NotSupportedException();
    }

    /// <summary>
    /// Test helper: the platform's serial port provider (SmartSerialPortProvider in the app); every
    /// port name gives the port the test set.
    /// </summary>
    public class TestPortProvider : ISmartSerialPortProvider
    {
        /// <summary>
        /// The port handed out.
        /// </summary>
        public TestSerialPort Port { get; set; }

        public ISerialPort GetPort(string portName, bool allowVirtualization = true)
        {
            return Port;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Test helper: a paired Geode reached over Bluetooth on the test port (a ConnectedBTDevice in
    /// the app).
    /// </summary>
    public class TestDevice : IConnectedDevice
    {
        public string Address => "00:11:22:33:44:55";

        public int BaudRate => 115200;

        public DeviceClass DeviceClass => DeviceClass.Bluetooth;

        public string DeviceName => "Geode";

        public bool IsAuthenticated => true;

        public bool IsConnected => true;

        public string LastPortName { get; set; } = "TEST1";

        public DateTime LastSeen => DateTime.Now;

        public DateTime LastUsed => DateTime.Now;

        public string FindPortName()
        {
            return LastPortName;
        }

        public void Refresh()
        {
        }
    }
}
