// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System.Threading.Tasks;

namespace SELVEREN.Common.Core.IO
{
    /// <summary>
    /// A connection-oriented (TCP) socket.
    /// </summary>
    public interface IStreamSocket
    {
        /// <summary>
        /// Gets whether the socket is connected.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Gets or sets the receive timeout in milliseconds.
        /// </summary>
        int ReceiveTimeout { get; set; }

        /// <summary>
        /// Connects to the port of the given IP address.
        /// </summary>
        void Connect(byte[] ipAddress, int port);

        /// <summary>
        /// Connects to the port of the given IP address without blocking.
        /// </summary>
        Task ConnectAsync(byte[] ipAddress, int port);

        /// <summary>
        /// Sends the buffer and returns the number of bytes sent.
        /// </summary>
        int Send(byte[] buffer);

        /// <summary>
        /// Sends the buffer without blocking; the result is the number of bytes sent.
        /// </summary>
        Task<int> SendAsync(byte[] buffer);

        /// <summary>
        /// Receives into the buffer; the result is the number of bytes received, 0 when the peer
        /// closed the connection.
        /// </summary>
        Task<int> ReceiveAsync(byte[] buffer);

        /// <summary>
        /// Shuts down sending and receiving.
        /// </summary>
        void Shutdown();
    }
}
