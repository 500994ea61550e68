/*
 * Serializable description of a serial port: its identifiers and name, plus a baud rate and
 * Bluetooth flag that stay null until known.
 */
using System;

namespace GARRINIX.Devices
{
    [Serializable]
    public class SerialPortInfo
    {
        public string DeviceId { get; set; }
        public string DisplayName { get; set; }
        public int? DetectedBaudRate { get; set; }
        public bool? IsBluetoothSerial { get; set; }
        public string PortName { get; set; }
    }
}
