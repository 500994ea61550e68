/*
 * Wraps a connected TcpClient. The constructor starts a background loop that reads up to 4096
 * bytes at a time and raises DataReceived with a copy of each chunk. A zero-byte read, a read
 * error or a write error raises Disconnected and cancels the shared token, which ends the loop;
 * Dispose cancels it too, then releases the token source, stream and client.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Geode.Core.Model
{
    public class TcpClientWrapper : ITcpClient
    {
        private const int BufferSize = 4096;

        private readonly CancellationTokenSource _readTokenSource;
        private readonly TcpClient _tcpClient;
        private readonly NetworkStream _tcpStream;

        public event EventHandler<ITcpClient.SerialDataReceivedArgs> DataReceived;

        public event EventHandler<UnhandledExceptionEventArgs> Disconnected;

        public TcpClientWrapper(TcpClient tcpClient)
        {
            _tcpClient = tcpClient;
            _tcpStream = _tcpClient.GetStream();
            _readTokenSource = new CancellationTokenSource();
            // Reading begins inside the constructor, so chunks arriving before anyone subscribes
            // are raised with no handler and lost.
            BeginReadingTcpStream();
        }

        private void BeginReadingTcpStream()
        {
            Task.Run(async () =>
            {
                var buffer = new byte[BufferSize];

                while (!_readTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // The token lets cancellation end a pending read; the resulting
                        // OperationCanceledException is ignored and the loop condition then exits.
                        var bytesRead = await _tcpStream.ReadAsync(buffer, 0, buffer.Length, _readTokenSource.Token);

                        if (bytesRead > 0)
                        {
                            var bytes = new byte[bytesRead];
                            // The buffer is reused, so each event gets its own exact-size copy; a
                            // 10-byte read yields a 10-element array.
                            Array.Copy(buffer, bytes, bytesRead);
                            DataReceived?.Invoke(this, new ITcpClient.SerialDataReceivedArgs(bytes));
                        }
                        else
                        {
                            // A zero-byte read means the peer closed the stream.
                            Disconnect(new EndOfStreamException("The connection was closed by the remote host."));
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        Disconnect(e);
                    }
                }
            }, _readTokenSource.Token);
        }

        private void Disconnect(Exception ex)
        {
            Disconnected?.Invoke(this, new UnhandledExceptionEventArgs(ex, false));
            _readTokenSource.Cancel();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Cancel on an already disposed source throws ObjectDisposedException; it is ignored
            // so the stream and client still close.
            try
            {
                _readTokenSource.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }

            _readTokenSource.Dispose();
            _tcpStream.Dispose();
            _tcpClient.Close();
        }

        public async Task WriteAsync(byte[] data)
        {
            try
            {
                await _tcpStream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Write failures aren't rethrown; callers learn of them only through Disconnected.
                Disconnect(e);
            }
        }

        public override string ToString() => _tcpClient.Client?.RemoteEndPoint?.ToString();
    }
}
