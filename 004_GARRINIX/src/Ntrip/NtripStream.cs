/*
 * Keeps an NTRIP client connection to one caster mount point and passes the received RTCM
 * correction bytes on as events. ConnectAsync opens the socket and, when SendGga is set, waits for
 * a valid GGA fix from the provider. It then sends a request with no authentication or with Basic
 * authentication, checks the caster's first reply for "ICY 200 OK", and starts ReadProc on the
 * thread pool. ReadProc raises RtcmDataAvailable for each chunk and Disconnected when the loop
 * ends. Disconnect and Dispose set _shutdownFlag first, so the resulting Disconnected event
 * reports the loss as expected, not unexpected. TryReconnect tears down the connection and runs
 * the same connection sequence again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using SELVEREN.Common.Core.IO;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Nmea;
using GARRINIX.Properties;

namespace GARRINIX.Ntrip
{
    public class NtripStream : IDisposable
    {
        private const int BufferSize = 0x4000; // 16k Buffer
        private const int GgaSleepCycleTime = 50; // How long to sleep between checking GGA value
        private const int GgaWaitTime = 2500; // Wait up to 2.5s for GGA to arrive
        /// <summary>
        /// Receive timeout in milliseconds for the caster's reply to the connection request.
        /// </summary>
        private const int Icy200WaitTime = 2000;

        private NmeaStringGga _lastGga = null;
        private Task _readTask = null;
        private byte[] _recieveBuffer = null;
        /// <summary>
        /// Holds chunks that arrive while RtcmDataAvailable has no subscriber; they are delivered
        /// first once one is attached.
        /// </summary>
        private readonly Queue<byte[]> _rtcmQueue;
        private readonly ISocketProvider _socketProvider;
        private readonly ILogger _logger;
        private bool _shutdownFlag = false;
        private IStreamSocket _socket;
        public event EventHandler<NtripStreamDisconnectedEventArgs> Disconnected;
        public event EventHandler<RtcmDataAvailableEventArgs> RtcmDataAvailable;
        public NTripAuthenticationType AuthenticationType { get; }
        public NetworkCredential Credentials { get; }
        public INmeaGnssDevice GgaProvider { get; }
        public byte[] HostAddress { get; }
        public int Port { get; set; }
        public string Mountpoint { get; }
        public bool SendGga { get; }

        public NtripStream(byte[] hostAddress, int port, string mountpoint, ISocketProvider socketProvider, NTripAuthenticationType authenticationType, NetworkCredential credentials, bool sendGga, INmeaGnssDevice ggaProvider, ILogger logger)
        {
            // A GGA position is needed for the request line when SendGga is set, so the provider
            // is checked here rather than failing later.
            if (sendGga && ggaProvider == null)
            {
                throw new ArgumentException("GgaProvider cannot be null when SendGga is set to true.");
            }

            _rtcmQueue = new Queue<byte[]>();
            _socketProvider = socketProvider;
            _logger = logger;
            AuthenticationType = authenticationType;
            Credentials = credentials;
            GgaProvider = ggaProvider;
            HostAddress = hostAddress;
            Mountpoint = mountpoint;
            Port = port;
            SendGga = sendGga;

            if (sendGga)
            {
                HookGga();
            }
        }

        public NtripStream(byte[] hostAddress, int port, string mountpoint, ISocketProvider socketProvider, NTripAuthenticationType authenticationType, NetworkCredential credentials,  ILogger logger)
            : this(hostAddress, port, mountpoint, socketProvider, authenticationType, credentials, false, null, logger) {}

        public NtripStream(byte[] hostAddress, int port, string mountpoint, ISocketProvider socketProvider, ILogger logger) 
            : this(hostAddress, port, mountpoint, socketProvider, NTripAuthenticationType.None, null, false, null, logger) { }

        private void HookGga()
        {
            // Hook GGA provider for receive events
            GgaProvider.GgaReceived += OnGgaStringReceived;
        }

        private void OnGgaStringReceived(object sender, NmeaGgaStringEventArgs e)
        {
            // Fixes with invalid quality are ignored, so _lastGga is always the latest sentence
            // with a usable fix.
            if (e.GgaString.FixQuality != Positioning.FixQuality.Invalid)
            {
                _lastGga = e.GgaString;
            }
        }

        public Task ConnectAsync()
        {
            return InitializeConnection(_socketProvider);
        }

        private async Task InitializeConnection(ISocketProvider socketProvider)
        {
            // Cleared so a stream reconnected after Disconnect reports later losses as unexpected
            // again.
            _shutdownFlag = false;
            await InitializeSocket(socketProvider);

            if (SendGga)
            {
                // The GGA wait comes after the socket connect, so the sentence used in the request
                // is as recent as possible.
                await WaitGga();
            }

            switch (AuthenticationType)
            {
                case NTripAuthenticationType.None:
                    await InitializeConnection_AuthNone();
                    break;
                case NTripAuthenticationType.Basic:
                    await InitializeConnection_AuthBasic();
                    break;
                case NTripAuthenticationType.Digest:
                    await InitializeConnection_AuthDigest();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("AuthenticationType");
            }
            
            InitializeReadTask();
        }

        private void InitializeReadTask()
        {
            // Reading runs on the thread pool. RtcmDataAvailable and Disconnected handlers
            // therefore run on that task, not on the caller's thread.
            _readTask = Task.Run(ReadProc);
        }

        /// <summary>
        /// _readTask completes when this loop has ended and the disconnect has been reported.
        /// </summary>
        private async Task ReadProc()
        {
            _logger.Debug("Starting NTRIP socket read thread");
            _socket.ReceiveTimeout = 4500; // 4.5 seconds
            var timer = new Stopwatch();
            int byteCounter = 0;
            try
            {
                // Any exception from a receive ends the loop, is logged, and falls through to the
                // finally block.
                while (_socket.Connected)
                {
                    int recieved = await _socket.ReceiveAsync(_recieveBuffer);
                    // A zero-byte read means the caster closed the connection.
                    if (recieved == 0)
                        break;
                    byteCounter += recieved;
                    // _recieveBuffer is reused for every read, so each event gets its own array
                    // sized to the bytes received.
                    byte[] buffer = new byte[recieved];
                    Array.Copy(_recieveBuffer, buffer, recieved);
                    OnRtcmDataAvailable(buffer);
                    // The stopwatch is not started at first, so the first chunk is logged at once
                    // and starts it. After that, totals are logged whenever more than 5 s have
                    // passed. For example, with chunks at 0 s, 2 s and 6 s, the log at 6 s counts
                    // the bytes of the 2 s and 6 s chunks.
                    if (timer.Elapsed.TotalSeconds > 5 || !timer.IsRunning)
                    {
                        _logger.DebugFormatted("Received {0} bytes from the ntrip stream over last {1} seconds", byteCounter, timer.Elapsed.TotalSeconds);
                        timer.Restart();
                        byteCounter = 0;
                    }

                    if (GgaProvider != null && GgaProvider.IsEnabled == false)
                    {
                        // GGA Provider has already stopped so stop the comms.
                        break;
                    }
                }
            }catch(Exception e)
            {
                _logger.Error(e.Message, e);
            }
            finally
            {
                // When the loop ends with the socket still connected, such as after a zero-byte
                // read or a disabled GGA provider, the stream shuts itself down. It then clears
                // the flag Disconnect just set, so the event reports an unexpected disconnect.
                if (_socket.Connected)
                {
                    Disconnect();
                    _shutdownFlag = false;
                }

                // After a Disconnect or Dispose from outside, the flag is still set, so unexpected
                // is false.
                OnDisconnected(!_shutdownFlag);
                _logger.Debug("Exiting NTRIP read thread");
            }
        }

        private Task InitializeSocket(ISocketProvider socketProvider)
        {
            _recieveBuffer = new byte[BufferSize];
            _socket = socketProvider.CreateStream();
            return _socket.ConnectAsync(HostAddress, Port);
        }

        private async Task InitializeConnection_AuthNone() {
            // With SendGga the request carries the last valid GGA sentence, which WaitGga has
            // already made sure exists.
            byte[] req = SendGga ? NtripUtil.CreateRequestGga(Mountpoint, _lastGga.RawString, NtripSourceTable.GetKey(HostAddress, Port)) : NtripUtil.CreateRequest(Mountpoint, NtripSourceTable.GetKey(HostAddress, Port));
            await _socket.SendAsync(req);
            await WaitIcy200();
        }


        public async Task SendGgaData()
        {
            // Requires that at least one GGA with a valid fix has been received, since _lastGga is
            // dereferenced without a check.
            byte[] req = NtripUtil.CreateRequestGga(Mountpoint, _lastGga.RawString, NtripSourceTable.GetKey(HostAddress, Port));
            await _socket.SendAsync(req);
        }

        private async Task InitializeConnection_AuthBasic()
        {
            byte[] req = SendGga ? NtripUtil.CreateRequestGgaAuth(Mountpoint, Credentials.UserName, Credentials.Password, _lastGga.RawString, NtripSourceTable.GetKey(HostAddress, Port)) : NtripUtil.CreateRequestAuth(Mountpoint, Credentials.UserName, Credentials.Password, NtripSourceTable.GetKey(HostAddress, Port));
            await _socket.SendAsync(req);
            await WaitIcy200();
        }

        private Task InitializeConnection_AuthDigest()
        {
            throw new NotImplementedException("Digest authentication is not supported yet.");
        }

        

        private void OnDisconnected(bool unexpected)
        {
            Disconnected?.Invoke(this, new NtripStreamDisconnectedEventArgs(unexpected));
        }

        private void OnRtcmDataAvailable(byte[] data)
        {
            var handler = RtcmDataAvailable;
            if (handler != null)
            {
                // With a subscriber present, queued chunks are sent first, in arrival order, ahead
                // of the current one.
                while (_rtcmQueue.Any())
                {
                    OnRtcmDataAvailable(_rtcmQueue.Dequeue());
                }
                try
                {
                    // Exceptions from subscribers are logged at debug level and swallowed, so a
                    // failing handler does not end the read loop.
                    handler(this, new RtcmDataAvailableEventArgs(data));
                }catch(Exception e)
                {
                    _logger.Debug(e.Message, e);
                }
            }
            else
            {
                _rtcmQueue.Enqueue(data);
            }
        }

        private async Task WaitGga()
        {
            int elapsedWaitCycles = 0;
            // GgaSleepCycleTime serves as both the delay and the cycle limit: up to 50 delays of
            // 50 ms, about 2.5 s, before the TimeoutException.
            while (_lastGga == null && elapsedWaitCycles < GgaSleepCycleTime)
            {
                await Task.Delay(GgaSleepCycleTime);
                elapsedWaitCycles++;
            }

            if (_lastGga == null)
                throw new TimeoutException(Resources.FailedToReceiveGga);
        }

        private async Task WaitIcy200()
        {
            try
            {
                _socket.ReceiveTimeout = Icy200WaitTime;
                // Only one receive is read, with the 2 s timeout set above, so the status line
                // must arrive in that first chunk.
                int recieved = await _socket.ReceiveAsync(_recieveBuffer);
                string response = Encoding.UTF8.GetString(_recieveBuffer, 0, recieved);

                _logger.DebugFormatted("NTRIP Icy200 response: {0}", response);

                // Checked before the prefix tests because the 401 text need not start the reply.
                if (response.Contains("401 Unauthorized"))
                {
                    throw new Exception(Resources.NtripUnauthorized);
                }

                if (response.StartsWith("ICY 200 OK"))
                {
                    return;
                }

                // A caster that answers with its source table instead of a stream does not serve
                // the requested mount point, so this is reported as an invalid mount point.
                if (response.StartsWith("SOURCETABLE 200 OK"))
                {
                    throw new Exception(Resources.InvalidMountpointError, new System.IO.InvalidDataException(Resources.InvalidMountPointException + response));
                }

                throw new System.IO.IOException(Resources.FailedToInitiateNtripConnection, new System.IO.InvalidDataException("Invalid server reply:\\n" + response));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        public void Dispose()
        {
            _shutdownFlag = true;
            // Shutting down the socket ends ReadProc. The wait below then returns only after
            // Disconnected has been raised. It must not be called from a RtcmDataAvailable or
            // Disconnected handler, since those run inside the task being waited on.
            if (_socket?.Connected == true)
            {
                _socket.Shutdown();
            }

            _readTask?.Wait();
        }

        /// <summary>
        /// Unhooks GGA events; TryReconnect hooks them again.
        /// </summary>
        public void Disconnect()
        {
            // Set before the shutdown so that ReadProc, ending because of it, reports the
            // disconnect as expected.
            _shutdownFlag = true;
            if (GgaProvider != null)
            {
                GgaProvider.GgaReceived -= OnGgaStringReceived;
            }
            if (_socket?.Connected == true)
            {
                _socket.Shutdown();
            }
        }

        /// <summary>
        /// Returns false instead of throwing when any step of the reconnect fails, including the
        /// GGA wait and the caster's reply check.
        /// </summary>
        public async Task<bool> TryReconnect()
        {
            try
            {
                if (_socket.Connected)
                {
                    Disconnect();
                }

                if (SendGga)
                {
                    // Hooked once, whether or not a Disconnect unhooked it, so new fixes reach the caster.
                    GgaProvider.GgaReceived -= OnGgaStringReceived;
                    HookGga();
                }

                await InitializeConnection(_socketProvider);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Carries one chunk of RTCM bytes exactly as received from the socket, in its own array per
    /// event.
    /// </summary>
    public class RtcmDataAvailableEventArgs : EventArgs
    {
        public RtcmDataAvailableEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; set; }
    }

    public class NtripStreamDisconnectedEventArgs : EventArgs
    {
        
        /// <summary>
        /// True when the connection ended without a prior call to Disconnect or Dispose, or when
        /// the read loop shut the stream down itself.
        /// </summary>
        public NtripStreamDisconnectedEventArgs(bool unexpected)
        {
            Unexpected = unexpected;
        }

        public bool Unexpected { get; set; }
    }
}
