// Part of the plain stand-in for Android, which can't be had here: the device's Bluetooth adapter. The devices it
// knows come from the setting ANDROID_BLUETOOTH_DEVICES (an environment variable), read at each look-up:
//   name|address|port|bonded;name|address|port|unbonded;...
// where port is the TCP port on 127.0.0.1 at which that device's stand-in listens (empty: nothing listens).
// A device keeps the bond state it is first seen with until CreateBond bonds it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        /// <summary>
        /// The environment variable that names the devices.
        /// </summary>
        public const string DevicesSetting = "ANDROID_BLUETOOTH_DEVICES";

        private static readonly Regex AddressPattern = new Regex("^([0-9A-F]{2}:){5}[0-9A-F]{2}$");

        private readonly Dictionary<string, BluetoothDevice> _devices = new Dictionary<string, BluetoothDevice>();
        private volatile bool _discovering;

        internal BluetoothAdapter()
        {
        }

        public bool IsEnabled => true;

        public bool IsDiscovering => _discovering;

        public ICollection<BluetoothDevice> BondedDevices => KnownDevices().Where(d => d.BondState == Bond.Bonded).ToList();

        /// <summary>
        /// Gives the device with the address. As on Android, any well-formed address gives a device, known or not;
        /// a malformed one throws.
        /// </summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !AddressPattern.IsMatch(address))
            {
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            }

            return KnownDevices().FirstOrDefault(d => d.Address == address) ?? new BluetoothDevice(address, address, null, Bond.None);
        }

        /// <summary>
        /// Starts a scan that finds each device the setting names: the started, found and finished broadcasts
        /// follow on the main thread.
        /// </summary>
        public bool StartDiscovery()
        {
            _discovering = true;
            var context = Application.Context;
            context.SendBroadcast(new Intent(ActionDiscoveryStarted));
            foreach (var device in KnownDevices())
            {
                context.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, device));
            }

            new Handler(Looper.MainLooper).Post(() => FinishDiscovery());
            return true;
        }

        /// <summary>
        /// Ends a running scan, which then broadcasts that it finished.
        /// </summary>
        public bool CancelDiscovery()
        {
            FinishDiscovery();
            return true;
        }

        private void FinishDiscovery()
        {
            if (_discovering)
            {
                _discovering = false;
                Application.Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            }
        }

        private List<BluetoothDevice> KnownDevices()
        {
            var setting = Environment.GetEnvironmentVariable(DevicesSetting) ?? string.Empty;
            lock (_devices)
            {
                var listed = new List<BluetoothDevice>();
                foreach (var fields in setting.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('|')))
                {
                    var address = fields[1].Trim().ToUpperInvariant();
                    var port = int.TryParse(fields[2], out var value) ? value : (int?)null;
                    if (!_devices.TryGetValue(address, out var device))
                    {
                        _devices[address] = device = new BluetoothDevice(fields[0].Trim(), address, port,
                            fields.Length > 3 && fields[3].Trim() == "bonded" ? Bond.Bonded : Bond.None);
                    }

                    device.Port = port;
                    listed.Add(device);
                }

                return listed;
            }
        }
    }
}
