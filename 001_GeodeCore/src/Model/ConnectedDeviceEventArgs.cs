/*
 * Event payload carrying one connected device, fixed at construction.
 */
using System;

namespace Geode.Core.Model
{
    public class ConnectedDeviceEventArgs : EventArgs
    {
        public ConnectedDeviceEventArgs(IConnectedDevice device)
        {
            Device = device;
        }

        public IConnectedDevice Device { get; }
    }
}
