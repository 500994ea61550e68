/*
 * Runs a TCP server bound to loopback on the given port. A background accept loop wraps each
 * connection in a TcpClientWrapper, forwards its data as ClientDataReceived and adds it to the
 * client list. The list is replaced under a lock, never changed in place, so writers and Dispose
 * enumerate a snapshot without locking. Disconnected clients unsubscribe and leave the list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SELVEREN.Common.Logging;

namespace Geode.Core.Model
{
    public class TcpServerWrapper : IDisposable
    {
        private readonly ILogger _logger;
        private readonly int _port;
        private readonly object _clientListLock = new object();
        private readonly CancellationTokenSource _tcpClientListenerTokenSource;
        private readonly TcpListener _tcpListener;
        /// <summary>
        /// Starts empty so writes or Dispose before any connection enumerate nothing.
        /// </summary>
        private IReadOnlyList<ITcpClient> _connectedTcpClients = Array.Empty<ITcpClient>();

        public TcpServerWrapper(int port, ILogger logger)
        {
            _port = port;
            _logger = logger;
            _tcpListener = new TcpListener(IPAddress.Loopback, _port);
            _tcpClientListenerTokenSource = new CancellationTokenSource();
            StartServer();
        }

        public event EventHandler<ITcpClient.SerialDataReceivedArgs> ClientDataReceived;

        /// <inheritdoc />
        public void Dispose()
        {
            _logger.Info("Stopping TCP server");
            try
            {
                _tcpClientListenerTokenSource.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }

            _tcpClientListenerTokenSource.Dispose();
            _tcpListener.Stop();

            // Enumerates the snapshot current at this point, so clients removed during disposal
            // don't disturb the loop.
            foreach (var client in _connectedTcpClients)
            {
                client.Dispose();
            }
        }

        private void OnClientDataReceived(object sender, ITcpClient.SerialDataReceivedArgs args)
        {
            ClientDataReceived?.Invoke(sender, args);
        }

        private void OnClientDisconnected(object sender, UnhandledExceptionEventArgs e)
        {
            // Only TcpClientWrapper senders are handled; any other sender is ignored and stays
            // listed.
            if (!(sender is TcpClientWrapper client))
            {
                return;
            }

            _logger.Info($"TCP client disconnected: {client}");

            client.DataReceived -= OnClientDataReceived;
            client.Disconnected -= OnClientDisconnected;

            lock (_clientListLock)
            {
                // Copy then swap leaves the old list untouched for any enumeration in progress;
                // removing an absent client does nothing.
                var newClientList = new List<ITcpClient>(_connectedTcpClients);
                newClientList.Remove(client);
                _connectedTcpClients = newClientList;
            }
        }

        private void StartServer()
        {
            _logger.Info($"Starting TCP server on port {_port}");
            // The backlog of 1 limits connections waiting to be accepted, not the number of
            // accepted clients.
            _tcpListener.Start(1);

            Task.Run(async () =>
            {
                while (!_tcpClientListenerTokenSource.IsCancellationRequested)
                {
                    // No token is passed, so cancellation is checked only between accepts; a
                    // pending accept ends only when Stop in Dispose makes it throw.
                    var tcpClient = await _tcpListener.AcceptTcpClientAsync();
                    _logger.Info($"TCP client connected: {tcpClient.Client.RemoteEndPoint}");

                    ITcpClient client = new TcpClientWrapper(tcpClient);
                    client.DataReceived += OnClientDataReceived;
                    client.Disconnected += OnClientDisconnected;

                    lock (_clientListLock)
                    {
                        var connectedClients = _connectedTcpClients;
                        var count = 0;
                        // The new array is one slot longer than the snapshot; with 2 clients it
                        // has 3 slots and the new client goes last.
                        var clients = new ITcpClient[1 + connectedClients.Count];

                        foreach (var connectedClient in connectedClients)
                        {
                            clients[count] = connectedClient;
                            count++;
                        }

                        clients[count] = client;

                        _connectedTcpClients = new FrozenArray<ITcpClient>(clients);
                    }
                }
            }, _tcpClientListenerTokenSource.Token);
        }

        /// <summary>
        ///     Writes to connected clients.
        /// </summary>
        /// <param name="data">The data.</param>
        public async Task WriteToConnectedClients(byte[] data)
        {
            // Clients are written one at a time, each awaited; a failed write surfaces as that
            // client's Disconnected, not as an exception here.
            foreach (var client in _connectedTcpClients)
            {
                await client.WriteAsync(data).ConfigureAwait(false);
            }
        }
    }
}
