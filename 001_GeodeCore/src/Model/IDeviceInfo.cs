using System;

namespace Geode.Core.Model
{
    /// <summary>
    /// What is kept about a receiver between sessions: its name, how it is reached, the port and
    /// baud rate it last used, and when it was last used.
    /// </summary>
    public interface IDeviceInfo
    {
        int BaudRate { get; }

        DeviceClass DeviceClass { get; }

        string DeviceName { get; }

        string LastPortName { get; set; }

        DateTime LastUsed { get; }
    }
}
