// Part of the replacement NTRIP caster for tests and local runs, standing in for a real caster (a
// server that can't be had here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.Ntrip
{
    /// <summary>
    /// A small NTRIP 1.0 caster on 127.0.0.1. "GET /" gets the sourcetable built from the mount
    /// points; "GET /mount" gets "ICY 200 OK" followed by the corrections file, sent in chunks and
    /// repeated until the client or the caster stops; a mount point with Basic authentication
    /// refuses wrong credentials with 401 Unauthorized, and an unknown one gets the sourcetable.
    /// GGA sentences the clients send are kept in <see cref="GgaSentences"/>.
    /// </summary>
    public sealed class NtripCaster : IDisposable
    {
        private const int ChunkSize = 512;
        private const int ChunkInterval = 100;
        private static readonly Regex GgaPattern = new Regex(@"^\$[A-Z]{2}GGA,");

        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly byte[] _corrections;
        private readonly List<string> _ggaSentences = new List<string>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly IReadOnlyList<NtripMountPoint> _mountPoints;
        private readonly string _password;
        private readonly string _userName;
        private TcpListener _listener;

        /// <summary>
        /// Creates a caster; <see cref="Start"/> opens it.
        /// </summary>
        /// <param name="port">The port to listen on, or 0 to take a free one (see <see cref="Port"/>).</param>
        /// <param name="mountPoints">The mount points served.</param>
        /// <param name="userName">The user name that Basic mount points accept.</param>
        /// <param name="password">The password that Basic mount points accept.</param>
        /// <param name="correctionsFile">The file whose bytes every mount point streams.</param>
        public NtripCaster(int port, IEnumerable<NtripMountPoint> mountPoints, string userName, string password,
                           string correctionsFile)
        {
            Port = port;
            _mountPoints = mountPoints.ToList();
            _userName = userName;
            _password = password;
            _corrections = File.ReadAllBytes(correctionsFile);
        }

        /// <summary>
        /// The port listened on; once started, the one actually taken when 0 was asked for.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// A copy of the GGA sentences received so far, in arrival order, without line ends.
        /// </summary>
        public IReadOnlyList<string> GgaSentences
        {
            get
            {
                lock (_ggaSentences)
                {
                    return _ggaSentences.ToArray();
                }
            }
        }

        /// <summary>
        /// Starts listening on 127.0.0.1 and accepting clients.
        /// </summary>
        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Start();
            Port = ((IPEndPoint) _listener.LocalEndpoint).Port;
            Task.Run(AcceptClients);
        }

        /// <summary>
        /// Resets every open client connection, the way a dropped link or a crashed caster would;
        /// the caster itself keeps listening, so clients can reconnect.
        /// </summary>
        public void DropConnections()
        {
            foreach (var client in TakeClients())
            {
                // A zero linger time closes with a reset rather than an orderly shutdown.
                client.Client.Close(0);
            }
        }

        /// <summary>
        /// Closes every open client connection in order, as a caster that ends its streams does;
        /// the caster itself keeps listening, so clients can reconnect.
        /// </summary>
        public void CloseConnections()
        {
            foreach (var client in TakeClients())
            {
                client.Close();
            }
        }

        /// <summary>
        /// Stops listening and closes every client connection.
        /// </summary>
        public void Dispose()
        {
            _stop.Cancel();
            _listener?.Stop();
            CloseConnections();
        }

        private List<TcpClient> TakeClients()
        {
            lock (_clients)
            {
                var clients = _clients.ToList();
                _clients.Clear();
                return clients;
            }
        }

        private async Task AcceptClients()
        {
            try
            {
                while (!_stop.IsCancellationRequested)
                {
                    var client = await _listener.AcceptTcpClientAsync(_stop.Token);
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    _ = Task.Run(() => Serve(client));
                }
            }
            catch (Exception) when (_stop.IsCancellationRequested)
            {
                // The listener was stopped.
            }
        }

        private async Task Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.Latin1);
                var requestLine = await reader.ReadLineAsync();
                var headers = new List<string>();
                string line;
                while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                {
                    headers.Add(line);
                }

                // "GET /mount HTTP/1.1" -> "mount"; "GET / HTTP/1.1" -> "".
                var parts = (requestLine ?? string.Empty).Split(' ');
                var name = parts.Length > 1 ? parts[1].TrimStart('/') : string.Empty;
                var mountPoint = _mountPoints.FirstOrDefault(m => m.Name == name);
                if (mountPoint == null)
                {
                    await Send(stream, SourceTable());
                    return;
                }

                if (mountPoint.Authentication == "B" && !IsAuthorized(headers))
                {
                    await Send(stream, "HTTP/1.0 401 Unauthorized\r\n" +
                                       $"WWW-Authenticate: Basic realm=\"/{mountPoint.Name}\"\r\n" +
                                       "Connection: close\r\n\r\n");
                    return;
                }

                await Send(stream, "ICY 200 OK\r\n");
                var reading = KeepGgaSentences(reader);
                var offset = 0;
                while (!reading.IsCompleted && !_stop.IsCancellationRequested)
                {
                    // The pause comes first, so "ICY 200 OK" reaches the client on its own.
                    await Task.Delay(ChunkInterval, _stop.Token);
                    if (_corrections.Length == 0)
                    {
                        continue;
                    }
                    var count = Math.Min(ChunkSize, _corrections.Length - offset);
                    await stream.WriteAsync(_corrections, offset, count, _stop.Token);
                    offset = (offset + count) % _corrections.Length;
                }
            }
            catch (Exception)
            {
                // The client went away, was dropped, or the caster stopped.
            }
            finally
            {
                lock (_clients)
                {
                    _clients.Remove(client);
                }
                client.Close();
            }
        }

        /// <summary>
        /// Reads the client's lines until it disconnects and keeps the GGA sentences among them
        /// (the one after the request headers and those sent later).
        /// </summary>
        private async Task KeepGgaSentences(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    if (GgaPattern.IsMatch(line))
                    {
                        lock (_ggaSentences)
                        {
                            _ggaSentences.Add(line);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The connection was closed.
            }
        }

        private bool IsAuthorized(IEnumerable<string> headers)
        {
            const string prefix = "Authorization: Basic ";
            var header = headers.FirstOrDefault(h => h.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            if (header == null)
            {
                return false;
            }
            try
            {
                var userInfo = Encoding.Latin1.GetString(Convert.FromBase64String(header.Substring(prefix.Length).Trim()));
                return userInfo == _userName + ":" + _password;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private string SourceTable()
        {
            var body = new StringBuilder();
            foreach (var mountPoint in _mountPoints)
            {
                body.Append(mountPoint.ToSourceTableLine()).Append("\r\n");
            }
            body.Append("ENDSOURCETABLE\r\n");
            return "SOURCETABLE 200 OK\r\n" +
                   "Content-Type: text/plain\r\n" +
                   $"Content-Length: {body.Length}\r\n" +
                   "Connection: close\r\n\r\n" +
                   body;
        }

        private Task Send(NetworkStream stream, string text)
        {
            var bytes = Encoding.Latin1.GetBytes(text);
            return stream.WriteAsync(bytes, 0, bytes.Length, _stop.Token);
        }
    }
}
