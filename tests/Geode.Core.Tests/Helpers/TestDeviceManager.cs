using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Geode.Core.Model;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Tests.Helpers;
using SELVEREN.Common.IO.Ports;
using SELVEREN.Common.Logging;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the platform device manager (DroidDeviceManager in the app) over a
    /// <see cref="TestSerialPort"/>. Connecting goes through <see cref="DeviceManagerBase"/>, as the
    /// app's does; there is no discovery or pairing, only the one <see cref="TestDevice"/>. The check
    /// for Geode upgrades after connecting asks a web service, which the tests do not reach, so it
    /// is skipped.
    /// </summary>
    public class TestDeviceManager : DeviceManagerBase
    {
        private readonly TestPortProvider _ports;

        public TestDeviceManager(TestPortProvider ports, IGnssReceiverHost receiverHost, ILogger logger, AppSettings settings)
            : base(ports, receiverHost, logger, settings)
        {
            _ports = ports;
        }

        public override void AbortPendingDiscoveries()
        {
        }

        public override string ConfigureBluetoothSerialPort(IConnectedDevice device)
        {
            return device.LastPortName;
        }

        public override Task<IList<IConnectedDevice>> DiscoverBluetoothDevices()
        {
            return Task.FromResult<IList<IConnectedDevice>>(new List<IConnectedDevice> { new TestDevice() });
        }

        public override IList<IConnectedDevice> DiscoverSerialDevices()
        {
            return new List<IConnectedDevice>();
        }

        public override IList<string> GetSerialPortNames()
        {
            return new List<string> { _ports.Port?.PortName };
        }

        public override bool? IsBluetoothSerial(string portName)
        {
            return true;
        }

        public override bool PairDevice(IConnectedDevice device, string pin)
        {
            return true;
        }

        public override IDeviceInfo Repair(IConnectedDevice deviceInfo)
        {
            return deviceInfo;
        }

        public override void SetupConnectedDevice(IConnectedDevice device)
        {
        }

        public override bool Unpair(IConnectedDevice device, bool removePort = false)
        {
            return true;
        }

        protected override Task BeginCheckForGeodeUpgrades(HemisphereReceiver hemisphereReceiver, IConnectedDevice device)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Test helper: the serial port provider of <see cref="TestDeviceManager"/>; every port name
    /// gives the port the test set.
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
