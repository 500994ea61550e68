using System;
using System.Threading.Tasks;

namespace Geode.Core.Model
{
    /// <summary>
    /// A client connected to the local TCP server: raises what it sends, and what goes wrong with
    /// the connection, and takes data to write to it.
    /// </summary>
    public interface ITcpClient : IDisposable
    {
        event EventHandler<SerialDataReceivedArgs> DataReceived;

        event EventHandler<UnhandledExceptionEventArgs> Disconnected;

        Task WriteAsync(byte[] data);

        /// <summary>
        /// The bytes of one read from the client.
        /// </summary>
        public class SerialDataReceivedArgs : EventArgs
        {
            public SerialDataReceivedArgs(byte[] data)
            {
                Data = data;
            }

            public byte[] Data { get; }
        }
    }
}
