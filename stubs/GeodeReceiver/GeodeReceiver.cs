// Part of the replacement Geode receiver for tests and local runs, standing in for a real Geode (a
// Hemisphere GNSS receiver the app reaches over Bluetooth, which can't be had here).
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

namespace Stubs.Geode
{
    /// <summary>
    /// A Geode receiver on 127.0.0.1, reached over TCP where the app reaches the real one over
    /// Bluetooth SPP. Every client gets the NMEA file one epoch a second (the lines from one GGA up
    /// to the next, sent together), from the start again after the last epoch; each command line
    /// a client sends (text starting with '$', up to CR LF) is kept in <see cref="Commands"/>,
    /// printed on the standard output and answered with the reply of the first matching rule of
    /// the script file (see geode.script for the format). Binary data the app sends (u-blox
    /// frames, corrections) is ignored.
    /// </summary>
    public sealed class GeodeReceiver : IDisposable
    {
        private const int EpochInterval = 1000;
        private static readonly Regex GgaPattern = new Regex(@"^\$[A-Z]{2}GGA,");

        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly List<string> _commands = new List<string>();
        private readonly IReadOnlyList<byte[]> _epochs;
        private readonly IReadOnlyList<ScriptRule> _rules;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private TcpListener _listener;

        /// <summary>
        /// Creates a receiver; <see cref="Start"/> opens it.
        /// </summary>
        /// <param name="port">The port to listen on, or 0 to take a free one (see <see cref="Port"/>).</param>
        /// <param name="nmeaFile">The NMEA sentences streamed, one a line (e.g. <see cref="DefaultNmeaFile"/>).</param>
        /// <param name="scriptFile">The replies to commands (e.g. <see cref="DefaultScriptFile"/>).</param>
        public GeodeReceiver(int port, string nmeaFile, string scriptFile)
        {
            Port = port;
            _epochs = ReadEpochs(nmeaFile);
            _rules = ScriptRule.Load(scriptFile);
        }

        /// <summary>
        /// The shipped geode.nmea, next to this assembly (and so in the output of a project that
        /// references this one): 20 epochs of a GPS fix with SBAS corrections near 45.4215 N,
        /// 75.6972 W, 80 m, going 3 m/s north-east and back, with GGA, RMC, GSA and GSV, and the
        /// battery report (PJSI: 85 %, running on the battery) that a Geode sends once a second.
        /// </summary>
        public static string DefaultNmeaFile => Path.Combine(AssemblyDirectory, "geode.nmea");

        /// <summary>
        /// The shipped geode.script, next to this assembly: the answers of a Geode, as the test
        /// helpers AnswerAsGeode and AnswerAsHemisphere give them.
        /// </summary>
        public static string DefaultScriptFile => Path.Combine(AssemblyDirectory, "geode.script");

        /// <summary>
        /// The port listened on; once started, the one actually taken when 0 was asked for.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// A copy of the command lines received so far from all clients, in arrival order, without
        /// line ends.
        /// </summary>
        public IReadOnlyList<string> Commands
        {
            get
            {
                lock (_commands)
                {
                    return _commands.ToArray();
                }
            }
        }

        private static string AssemblyDirectory => Path.GetDirectoryName(typeof(GeodeReceiver).Assembly.Location);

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
        /// Stops listening and closes every client connection, so the app sees the link drop.
        /// </summary>
        public void Dispose()
        {
            _stop.Cancel();
            _listener?.Stop();
            DropClients();
        }

        /// <summary>
        /// Closes every client connection and goes on listening, as a Geode whose link drops.
        /// </summary>
        public void DropClients()
        {
            List<TcpClient> clients;
            lock (_clients)
            {
                clients = _clients.ToList();
                _clients.Clear();
            }
            foreach (var client in clients)
            {
                client.Close();
            }
        }

        /// <summary>
        /// Splits the file's non-blank lines into epochs, each starting at a GGA, as the bytes sent
        /// for it (every line ending in CR LF).
        /// </summary>
        private static IReadOnlyList<byte[]> ReadEpochs(string nmeaFile)
        {
            var epochs = new List<byte[]>();
            var epoch = new StringBuilder();
            foreach (var line in File.ReadAllLines(nmeaFile).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (GgaPattern.IsMatch(line) && epoch.Length > 0)
                {
                    epochs.Add(Encoding.Latin1.GetBytes(epoch.ToString()));
                    epoch.Clear();
                }
                epoch.Append(line).Append("\r\n");
            }
            if (epoch.Length > 0)
            {
                epochs.Add(Encoding.Latin1.GetBytes(epoch.ToString()));
            }
            return epochs;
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
                // The epochs and the replies are written from two tasks; one write at a time keeps
                // their lines whole.
                var writing = new SemaphoreSlim(1, 1);
                var stream = client.GetStream();
                var reading = AnswerCommands(stream, writing);
                var next = 0;
                while (!reading.IsCompleted && !_stop.IsCancellationRequested)
                {
                    if (_epochs.Count > 0)
                    {
                        await Send(stream, writing, _epochs[next]);
                        next = (next + 1) % _epochs.Count;
                    }
                    await Task.Delay(EpochInterval, _stop.Token);
                }
            }
            catch (Exception)
            {
                // The client went away, or the receiver stopped.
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
        /// Reads the client's data until it disconnects, keeping and answering its command lines.
        /// A byte that is neither printable ASCII nor CR or tab (binary data) drops the line read so
        /// far, so a command sent after a binary frame is still found.
        /// </summary>
        private async Task AnswerCommands(NetworkStream stream, SemaphoreSlim writing)
        {
            try
            {
                var buffer = new byte[1024];
                var line = new StringBuilder();
                int count;
                while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, _stop.Token)) > 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        var value = buffer[i];
                        if (value == '\n')
                        {
                            await Answer(line.ToString().TrimEnd('\r'), stream, writing);
                            line.Clear();
                        }
                        else if (value == '\r' || value == '\t' || (value >= 0x20 && value < 0x7F))
                        {
                            line.Append((char) value);
                        }
                        else
                        {
                            line.Clear();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The connection was closed.
            }
        }

        private async Task Answer(string line, NetworkStream stream, SemaphoreSlim writing)
        {
            if (!line.TrimStart().StartsWith("$", StringComparison.Ordinal))
            {
                return;
            }

            lock (_commands)
            {
                _commands.Add(line);
            }
            Console.WriteLine(line);
            var rule = _rules.FirstOrDefault(r => r.Matches(line));
            if (rule != null && rule.Reply.Length > 0)
            {
                await Send(stream, writing, Encoding.Latin1.GetBytes(rule.Reply));
            }
        }

        private async Task Send(NetworkStream stream, SemaphoreSlim writing, byte[] bytes)
        {
            await writing.WaitAsync(_stop.Token);
            try
            {
                await stream.WriteAsync(bytes, 0, bytes.Length, _stop.Token);
            }
            finally
            {
                writing.Release();
            }
        }
    }
}
