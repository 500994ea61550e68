/*
 * Presents a stored serial device description as a connected device. Most properties forward to
 * the wrapped IDeviceInfo, which UpdateDevice can swap out. The device counts as authenticated
 * when its last port name appears in the device manager's current list of serial ports. The last
 * port name also serves as the default address and as the port that FindPortName returns.
 */
using System;
using System.Collections.Generic;
using Geode.Core.Model;
using SELVEREN.Common.Logging;

namespace Geode.Core.ViewModel
{
    public class SerialPortConnectedDevice : IConnectedDevice, IDeviceInfo
    {
        readonly IDeviceManager _deviceManager;
        readonly ILogger _logger;
        string _address;
        IDeviceInfo _device;

        public SerialPortConnectedDevice(IDeviceManager deviceManager, IDeviceInfo device, ILogger logger)
        {
            _deviceManager = deviceManager;
            _device = device;
            _logger = logger;
        }

        public string Address
        {
            // Falls back to the wrapped device's last port name until an address is set
            // explicitly. An explicit address survives UpdateDevice.
            get => _address ?? LastPortName;
            set => _address = value;
        }

        public int BaudRate => _device.BaudRate;

        public DeviceClass DeviceClass => _device.DeviceClass;

        public string DeviceName => _device.DeviceName;

        /// <summary>
        /// Queries the port list again on every read, so the result follows ports appearing and
        /// disappearing.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                IList<string> serialPortNames = _deviceManager.GetSerialPortNames();

                if (serialPortNames.Contains(LastPortName))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsConnected { get; set; }

        /// <summary>
        /// Writes go through to the wrapped device object.
        /// </summary>
        public string LastPortName
        {
            get => _device.LastPortName;
            set => _device.LastPortName = value;
        }

        /// <summary>
        /// LastSeen is always the default value, and LastUsed reports the current local time on
        /// every read.
        /// </summary>
        public DateTime LastSeen => default(DateTime);
        public DateTime LastUsed => DateTime.Now;

        public string FindPortName()
        {
            return LastPortName;
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// Replaces the wrapped device, so every later forwarded property reads from the new one.
        /// </summary>
        public void UpdateDevice(IDeviceInfo device)
        {
            _device = device;
        }
    }
}
