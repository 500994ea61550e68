/*
 * Mutable serial-device record. Convert returns the same instance when given one, otherwise it
 * copies the five shared properties into a new SerialDeviceInfo.
 */
using System;

namespace Geode.Core.Model
{
    public class SerialDeviceInfo : IDeviceInfo
    {
        public int BaudRate { get; set; }

        public DeviceClass DeviceClass { get; set; }

        public string DeviceName { get; set; }

        public string LastPortName { get; set; }

        public DateTime LastUsed { get; set; }

        /// <summary>
        /// A null device passes the cast and then throws NullReferenceException in the initializer.
        /// </summary>
        public static SerialDeviceInfo Convert(IDeviceInfo device) =>
            device as SerialDeviceInfo ?? new SerialDeviceInfo
            {
                DeviceName = device.DeviceName,
                LastPortName = device.LastPortName,
                LastUsed = device.LastUsed,
                DeviceClass = device.DeviceClass,
                BaudRate = device.BaudRate
            };
    }
}
