/*
 * Serial-port data provider with settable port name, baud rate and pulse enabling, and an event
 * raised when the port changes.
 */
using System;
using SELVEREN.Common.IO.Ports;

namespace GARRINIX.Devices
{
    public interface ISerialGnssDataProvider : IGnssDataProvider
    {
        ISerialPort SerialPort { get; }

        string PortName { get; set; }

        int BaudRate { get; set; }

        bool PulseEnabled { get; set; }

        event EventHandler<SerialPortChangedEventArgs> SerialPortChanged;
    }
}
