using System;

namespace Geode.Core.Model
{
    /// <summary>
    /// A receiver found on this machine (paired or on a serial port), with its address and
    /// pairing and connection state.
    /// </summary>
    public interface IConnectedDevice : IDeviceInfo
    {
        string Address { get; }

        bool IsAuthenticated { get; }

        bool IsConnected { get; }

        DateTime LastSeen { get; }

        /// <summary>
        /// Looks up the port the device is reached on and returns its name.
        /// </summary>
        string FindPortName();

        /// <summary>
        /// Re-reads the device's details, such as its name.
        /// </summary>
        void Refresh();
    }
}
