/*
 * Raw channel to a receiver that raises events for data, pulses and errors, can be enabled or
 * disabled, and sends text or byte commands.
 */
using System;

namespace GARRINIX.Devices
{
    public interface IGnssDataProvider
    {
        event EventHandler<GnssDataReceivedEventArgs> DataReceived;

        event EventHandler PulseReceived;

        event EventHandler<GnssDeviceErrorEventArgs> Error;

        void Disable();

        void Enable();

        bool IsEnabled { get; }

        event EventHandler<bool> IsEnabledChanged;

        void SendCommand(string text);

        void SendCommand(byte[] data);
    }
}
