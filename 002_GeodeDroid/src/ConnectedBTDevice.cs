/*
 * Wraps an Android Bluetooth device as a connectable serial device. The constructor copies the
 * name and address once and derives LastPortName from the name, while FindPortName hands back the
 * Bluetooth address as the port.
 */
using Android.Bluetooth;
using Geode.Core.Model;
using System;

namespace Geode.Droid
{
    public class ConnectedBTDevice : IConnectedDevice
    {
        #region Constructors

        public ConnectedBTDevice(BluetoothDevice device)
        {
            Device = device;
            // A null name becomes empty, so GetSerialNumber can search it without a null check.
            DeviceName = device.Name ?? string.Empty;
            Address = device.Address;
            LastPortName = GetSerialNumber(DeviceName);
        }

        #endregion Constructors

        #region Properties

        public string Address { get; set; }
        public int BaudRate => -1;
        public BluetoothDevice Device { get; }
        public DeviceClass DeviceClass => DeviceClass.BTSerial;
        public string DeviceName { get; }
        public bool IsAuthenticated { get; set; }
        public bool IsConnected { get; set; }
        public string? LastPortName { get; set; }
        public DateTime LastSeen { get; set; }
        public DateTime LastUsed { get; set; }

        #endregion Properties

        #region Methods

        public string FindPortName() => Address;

        /// <summary>
        /// Strips the first "Geode " found, matched case-sensitively. For example, "Geode 1234"
        /// gives index 0, the six characters are removed and "1234" is returned; a name without it
        /// comes back whole.
        /// </summary>
        private string GetSerialNumber(string deviceName)
        {
            const string geodeStr = "Geode ";
            var index = deviceName.IndexOf(geodeStr);
            return index < 0 ?
                deviceName :
                deviceName.Remove(index, geodeStr.Length);
        }

        public void Refresh()
        {
        }

        #endregion Methods
    }
}
