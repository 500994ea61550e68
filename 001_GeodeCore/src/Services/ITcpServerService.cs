namespace Geode.Core.Services
{
    /// <summary>
    /// The local TCP server that shares the current receiver's data, and its on/off setting.
    /// </summary>
    public interface ITcpServerService
    {
        string IpAddress { get; }

        int Port { get; }

        bool IsTcpServerEnabled { get; }

        void EnableTcpServer();

        void DisableTcpServer();
    }
}
