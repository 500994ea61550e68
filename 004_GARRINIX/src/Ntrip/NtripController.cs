/*
 * Runs one NTRIP correction session for a GNSS device. Connect may consult the caster's source
 * table, then opens an NtripStream, and while connected forwards each block of RTCM data to the
 * data provider; when asked, it also sends GGA every ten seconds. Stream disconnect events go
 * through HandleDisconnectEvent, which tries to reconnect up to three times and gives up when
 * unexpected drops keep coming within ten seconds of each other. Disconnect unhooks the handlers,
 * closes the stream, cancels the GGA loop and resets State and Connected. Every Log call reaches
 * the logger and a status list capped at 200 entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SELVEREN.Common.Core.IO;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Nmea;
using GARRINIX.Positioning;
using Microsoft.AppCenter.Analytics;

namespace GARRINIX.Ntrip
{
    public class NtripController
    {
        /// <summary>
        /// Caps both the reconnect tries made for one drop and the count of quick successive drops
        /// before HandleDisconnectEvent gives up.
        /// </summary>
        private const int MaxReconnectAttempts = 3;
        private readonly INmeaGnssDevice _device;
        private NtripConnectionState _connectionState;
        public event EventHandler<NtripConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// The setter raises ConnectionStateChanged on every assignment, even when the value does
        /// not change, unlike State, which raises only on a change.
        /// </summary>
        public NtripConnectionState ConnectionState
        {
            get => _connectionState;
            set
            {
                var previousState = _connectionState;
                _connectionState = value;
                RaiseConnectionStateChanged(value, previousState);
            }
        }

        /// <summary>
        /// Restarted at each unexpected drop that leads to reconnect attempts; a later drop within
        /// 10,000 ms of it counts as a subsequent disconnect.
        /// </summary>
        private readonly Stopwatch _lastUnexpectedDisconnect = new Stopwatch();

        /// <summary>
        /// Logger when NTRIP connection is available
        /// </summary>
        public ILogger Logger { get; }
        private readonly ISocketProvider _socketProvider;
        /// <summary>
        /// TotalBytesReceived as of the last throughput log line, so the next line can report the
        /// difference.
        /// </summary>
        private int _lastByteCount;
        private readonly Stopwatch _lastByteCountLog = new Stopwatch();
        
        /// <summary>
        /// Created fresh for each Connect that sends GGA, cancelled by CancelGgaLoop, and disposed
        /// by the loop once the cancellation ends its delay.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private CancellationToken _cancellationToken;
 
        /// <summary>
        /// Guarded by a lock on itself in Log; the oldest entry is dropped once the list grows past
        /// 200.
        /// </summary>
        private readonly List<Tuple<DateTime, LogLevel, string>> _statusLog = new List<Tuple<DateTime, LogLevel, string>>();

        private IGnssDataProvider _dataProvider;
        /// <summary>
        /// Set by a disconnect requested from outside (isInternal false) and cleared by Connect;
        /// while it is set, any stream disconnect event ends the session without reconnecting.
        /// </summary>
        private bool _isPermanantDisconnect;
        private NtripStream _ntripStream;
        private NtripState _state;
        /// <summary>
        /// Number of unexpected drops in a row that each came within 10 s of the previous reconnect
        /// attempt.
        /// </summary>
        private int _subsequentDisconnects;

        public NtripController(INmeaGnssDevice device, IGnssDataProvider dataProvider, ISocketProvider socketProvider, ILogger logger)
        {
            _dataProvider = dataProvider;
            _device = device;
            _device.GnssPositionStatusChanged += OnGnssStatusChanged;
            _socketProvider = socketProvider;
            Logger = logger;
            _connectionState = NtripConnectionState.Disconnected;
        }

        public bool Connected { get; private set; }

        public NtripState State
        {
            get => _state;
            private set
            {
                if (_state != value)
                {
                    _state = value;
                    RaiseStateChanged();
                }
            }
        }

        public IReadOnlyList<Tuple<DateTime, LogLevel, string>> StatusLog => _statusLog;

        public event EventHandler<NtripStreamDisconnectedEventArgs> Disconnected;

        public event EventHandler StateChanged;

        protected void Log(LogLevel level, string format, params object[] parameters)
        {
            var message = string.Format(format, parameters);
            Log(level, message);
        }

        /// <summary>
        /// AdvancedDebug messages skip the logger but still reach the status list and
        /// LogStatusChanged; an undefined level throws before anything is recorded.
        /// </summary>
        protected void Log(LogLevel level, string message)
        {
            switch (level)
            {
                case LogLevel.Info:
                    Logger.Info(message);
                    break;
                case LogLevel.Debug:
                    Logger.Debug(message);
                    break;
                case LogLevel.Warn:
                    Logger.Warn(message);
                    break;
                case LogLevel.Error:
                    Logger.Error(message);
                    break;
                case LogLevel.Fatal:
                    Logger.Fatal(message);
                    break;
                case LogLevel.AdvancedDebug:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }

            lock (_statusLog)
            {
                _statusLog.Add(new Tuple<DateTime, LogLevel, string>(DateTime.Now, level, message));
                if (_statusLog.Count > 200)
                {
                    _statusLog.RemoveAt(0);
                }
            }
            RaiseLogStatusChanged(level, message);
        }

        public event EventHandler<Tuple<DateTime, LogLevel, string>> LogStatusChanged;

        public const int NtripConfigurationGroup = int.MaxValue;


        /// <summary>
        /// Registers the NTRIP group and then three configurations that share one
        /// NtripConfiguration, so the mount point and start configurations read the same caster
        /// settings. StartNtripConfiguration stays null until this runs.
        /// </summary>
        public void RegisterReceiverConfigurations(IConfigurationManager configurationManager)
        {
            configurationManager.RegisterGroup(NtripConfigurationGroup, Properties.Resources.NtripConfigurationGroup,
                ConfigurationContainer.RootGroup);
            var ntripConfiguration = new NtripConfiguration(_socketProvider);
            configurationManager.Register(ntripConfiguration, NtripConfigurationGroup);
            var mountpointsConfig = new NtripMountPointsConfig(ntripConfiguration, _socketProvider);
            configurationManager.Register(mountpointsConfig, NtripConfigurationGroup);
            StartNtripConfiguration=new NtripStartConfig(this, ntripConfiguration, mountpointsConfig);
            configurationManager.Register(StartNtripConfiguration, NtripConfigurationGroup);
        }

        public NtripStartConfig StartNtripConfiguration { get; private set; }

        public int TotalBytesReceived { get; private set; }

        /// <summary>
        /// Sets up a new session and throws on failure; the catch tears the session down and
        /// rethrows.
        /// </summary>
        public async Task Connect(byte[] hostAddress, int port, string mountpoint,
            NTripAuthenticationType authenticationType, NetworkCredential credentials, bool sendGga)
        {
            TotalBytesReceived = 0;
            _lastByteCount = 0;

            try
            {
                //Get source table
                var nmeaRequired = sendGga;
                // With GGA sending off, the source table decides whether the stream must send
                // NMEA. A fetch failure or a missing mount point gives null, which counts as not
                // required. Only the stream gets this flag; the ten-second loop below still
                // follows sendGga.
                if (!sendGga)
                {
                    nmeaRequired = (await CheckIfNmeaRequired(hostAddress, port, mountpoint)) ?? false;
                }

                State = NtripState.Connecting;
                _isPermanantDisconnect = false;
                _subsequentDisconnects = 0;
                Log(LogLevel.Info, "NTRIP connection initiated for mountpoint: {0}", mountpoint);
                // A session that is still connected is first torn down internally, which leaves
                // _isPermanantDisconnect false for the new session.
                if (Connected)
                {
                    Logger.WarnFormatted(
                        "NTRIP was connected previously when connect was called for mountpoint {0}", mountpoint);
                    Disconnect(true, false);
                }

                // Detaches any earlier stream so its events no longer reach this controller's
                // handlers.
                if (_ntripStream != null)
                {
                    _ntripStream.Disconnected -= OnNtripStreamDisconnected;
                    _ntripStream.RtcmDataAvailable -= OnRtcmDataReceived;
                }

                _ntripStream = new NtripStream(hostAddress, port, mountpoint, _socketProvider, authenticationType,
                    credentials, nmeaRequired, _device, Logger);
                _ntripStream.Disconnected += OnNtripStreamDisconnected;
                _ntripStream.RtcmDataAvailable += OnRtcmDataReceived;

                var connectTask = _ntripStream.ConnectAsync();

                //Hemisphere A100 is really slow to connect
                var timer = Stopwatch.StartNew();
                // Polls every 100 ms instead of awaiting, so a connect that runs past 30 seconds
                // throws TimeoutException here.
                while (!connectTask.IsCompleted)
                {
                    if (timer.Elapsed > TimeSpan.FromSeconds(30))
                    {
                        throw new TimeoutException($"Time out connecting to {mountpoint}");
                    }
                    await Task.Delay(100);
                }

                if (connectTask.IsFaulted)
                {
                    // Prefers the inner exception's message, because Task.Exception wraps the real
                    // failure in an AggregateException.
                    var message = connectTask.Exception.InnerException?.Message ?? connectTask.Exception.Message;
                    throw new Exception($"NTRIP failed to connect: {message}", connectTask.Exception);
                }
                // Connected and ConnectionState change only after the stream connects without
                // fault.
                ConnectionState = NtripConnectionState.Connected;
                Connected = true;

                Analytics.TrackEvent("NTRIP Connected");

                if (_device is HemisphereReceiver hemisphereReceiver)
                {
                    hemisphereReceiver.LastCorrectionMatchTimeStamp = null;
                }

                // Subscribed only after a successful connect; Disconnect removes it when a stream
                // exists.
                _device.GgaReceived += OnGgaReceived;
                
                if (sendGga)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                    _cancellationToken = _cancellationTokenSource.Token;
                    // Started without awaiting; it keeps sending until CancelGgaLoop cancels the
                    // token.
                    StartSendGgaLoop();
                }
            }
            catch (Exception e)
            {
                // After logging, the internal unexpected Disconnect runs and sets State to
                // Inactive at its end, so the caller sees Inactive rather than Disconnected, and
                // then the exception is rethrown.
                Log(LogLevel.Error, e.Message);
                State = NtripState.Disconnected;
                Disconnect(true, true);
                throw;
            }
        }

        /// <summary>
        /// Milliseconds between GGA sends: 10,000, that is 10 s.
        /// </summary>
        private const int sendGgaDelay = 10000;
        /// <summary>
        /// Sends one GGA straight away and then one after each 10 s delay; a cancellation during
        /// the delay ends the loop, and the loop then disposes its own token source.
        /// </summary>
        private async Task StartSendGgaLoop()
        {
            while (true)
            {
                await _ntripStream.SendGgaData();
                Console.WriteLine("Sent gga data");
                try
                {
                    await Task.Delay(sendGgaDelay, _cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    Console.WriteLine("canceled gga");
                    _cancellationTokenSource.Dispose();
                    break;
                }
            }
        }

        /// <summary>
        /// Skips a null source and one already cancelled, so a repeated Disconnect does not cancel
        /// the same source twice.
        /// </summary>
        private void CancelGgaLoop()
        {
            if (_cancellationTokenSource?.IsCancellationRequested == false)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Gets the source table and determines if it requires an NMEA request
        /// </summary>
        private async Task<bool?> CheckIfNmeaRequired(byte[] hostAddress, int port, string mountpoint)
        {
            // Gives true or false only when the exact (case-sensitive) mount point name is found
            // in the fetched table; a failed fetch, a missing entry or an exception all give null.
            try
            {
                var sourceTable = await NtripSourceTable.Fetch(hostAddress,port,_socketProvider, Logger,false);
                if (sourceTable != null)
                {
                    NtripStreamDescriptor mountpointEntry = null;
                    foreach (var stream in sourceTable.Streams)
                    {
                        if (stream.MountPoint == mountpoint)
                        {
                            mountpointEntry = stream;
                            break;
                        }
                    }

                    if (mountpointEntry != null)
                    {
                        if (mountpointEntry.NmeaRequired)
                        {
                            Log(LogLevel.Warn, "GGA is required for this caster although it was not specified");
                            return true;
                        }
                        //Specifically false not null. Null means failed to load or some other error
                        return false;
                    }
                    Log(LogLevel.Warn, "Could not find {0} mount point in list of available mountpoints", mountpoint);
                }
                else
                {
                    Logger.Warn("Failed to fetch source table");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
            }

            //Didn't specify either way so return nulll
            return null;
        }

        private void OnGnssStatusChanged(object sender, GnssPositionStatusChangedEventArgs e)
        {
            // A receiver disconnect ends a live session through the public Disconnect, which marks
            // it permanent, so no reconnect is attempted.
            if (e.Status == GnssPositionStatus.Disconnected)
            {
                if (Connected)
                {
                Disconnect();
                    Log(LogLevel.Info, "Device disconnected so NTRIP connection was disconnected");
                }
                else if (State != NtripState.Inactive)
                {
                    State = NtripState.Inactive;
                    Log(LogLevel.Info, "Device disconnected so NTRIP connection set to inactive");
                }
            }
        }

        private void OnGgaReceived(object sender, NmeaGgaStringEventArgs e)
        {
            if (Connected)
            {
                // An RTK or RTK float fix means corrections are applied, and an invalid or plain
                // GPS fix drops back to Connecting; other fix qualities leave State unchanged.
                if (e.GgaString.FixQuality == FixQuality.RTK || e.GgaString.FixQuality == FixQuality.RTKFloat)
                {
                    State = NtripState.CorrectionsApplied;
                }
                else if (e.GgaString.FixQuality == FixQuality.Invalid || e.GgaString.FixQuality == FixQuality.GPS)
                {
                    State = NtripState.Connecting;
                }
            }
            else
            {
                State = NtripState.Disconnected;
                Logger.Warn("GGA received but NTRIP was not connected");
            }
        }
        
        private void OnNtripStreamDisconnected(object sender, NtripStreamDisconnectedEventArgs args)
        {
                 // Starts HandleDisconnectEvent and passes the task to DoNotAwait with the logger
                 // instead of awaiting it inside the stream's event call.
                 HandleDisconnectEvent(args).DoNotAwait(Logger, true);
        }
        
        private async Task HandleDisconnectEvent(NtripStreamDisconnectedEventArgs args)
        {

            // This check is technically thread unsafe
            if (_isPermanantDisconnect)
            {
                // After a user disconnect, the session is torn down without a reconnect, passing
                // on whether the stream reported the drop as unexpected.
                Disconnect(false, args.Unexpected);
                ConnectionState = NtripConnectionState.Disconnected;
                return;
            }

            if (args.Unexpected)
            {
                // Try to reconnect
                Logger.Debug("Unexpected NTRIP disconnect");

                // On a first drop the stopwatch has never run (0 ms), so the count resets to 0;
                // each later drop within 10 s adds one. With a limit of 3, drops one to three try
                // to reconnect, and a fourth quick drop in a row gives up and clears the counter
                // and stopwatch.
                if (_lastUnexpectedDisconnect.ElapsedMilliseconds > 0 &&
                    _lastUnexpectedDisconnect.ElapsedMilliseconds < 10000)
                {
                    _subsequentDisconnects++;
                    if (_subsequentDisconnects >= MaxReconnectAttempts)
                    {
                        //Cannot keep connection
                        Log(LogLevel.Warn, $"Cannot maintain NTRIP connection for mount point: {_ntripStream.Mountpoint}");
                        Disconnect(true, true);
                        ConnectionState = NtripConnectionState.Disconnected;
                        _subsequentDisconnects = 0;
                        _lastUnexpectedDisconnect.Reset();
                        return;
                    }
                }
                else
                {
                    _subsequentDisconnects = 0;
                }

                // Once the receiver is no longer enabled, a reconnect would be pointless, so the
                // session ends as unexpected.
                if (!_device.IsEnabled)
                {
                    Log(LogLevel.Warn, "NTRIP connection lost because receiver is no longer connected");
                    Disconnect(true, true);
                }
                else
                {
                    _lastUnexpectedDisconnect.Restart();
                    
                    // Try to recover from an unexpected disconnect
                    Log(LogLevel.Warn, "NTRIP connection lost, attempting to reconnect.");
                    // Up to three TryReconnect calls, with a blocking 100 ms wait between them; on
                    // success it returns and leaves State, ConnectionState and Connected as they
                    // were.
                    for (int attempt = 0; attempt < MaxReconnectAttempts; attempt++)
                    {
                        if (await _ntripStream.TryReconnect())
                        {
                            Logger.InfoFormatted("NTRIP connection restored for mountpoint: {0}.", _ntripStream.Mountpoint);
                            return;
                        }

                        // Dont bother wiating on the last attempt
                        if (attempt != MaxReconnectAttempts - 1)
                        {
                            Task.Delay(100).Wait();
                        }
                    }

                    // All three tries failed, so the session ends as an unexpected disconnect.
                    ConnectionState = NtripConnectionState.Disconnected;
                    Log(LogLevel.Warn, "Failed to restore NTRIP connection for mountpoint: {0}.", _ntripStream.Mountpoint);
                    Disconnect(true, true);
                }
            }
            else
            {
                // Expected disconnect
                ConnectionState = NtripConnectionState.Disconnected;
                // An expected drop removes the handlers and ends with State Inactive, without any
                // reconnect.
                Disconnect(true, false);
            }
        }

        private void OnRtcmDataReceived(object sender, RtcmDataAvailableEventArgs args)
        {
            // Each block of RTCM data goes to the current data provider and still adds to
            // TotalBytesReceived when no provider is set.
            if (_dataProvider != null)
            {
                _dataProvider.SendCommand(args.Data);
            }
            else
            {
                Log(LogLevel.Warn, "Failed to find a GNSS receiver to send RTCM data to");
            }

            TotalBytesReceived += args.Data.Length;

            //Only want to log status once every 5 seconds
            if (!_lastByteCountLog.IsRunning || _lastByteCountLog.Elapsed.TotalSeconds > 5)
            {
                var bytesSinceLastLog = TotalBytesReceived - _lastByteCount;
                Log(LogLevel.AdvancedDebug, "Received {0} bytes in last {1:N1} sec", bytesSinceLastLog, _lastByteCountLog.Elapsed.TotalSeconds);
                _lastByteCount = TotalBytesReceived;
                _lastByteCountLog.Restart();
            }
        }

        private void RaiseConnectionStateChanged(NtripConnectionState newState, NtripConnectionState oldState)
        {
            ConnectionStateChanged?.Invoke(this, new NtripConnectionStateChangedEventArgs(newState, oldState));
        }

        /// <summary>
        /// An unexpected drop sets State to Disconnected; an expected one sets Inactive and clears
        /// the Hemisphere correction timestamp. Disconnect then sets Inactive after either.
        /// </summary>
        private void RaiseDisconnected(bool unexpected)
        {
            if (unexpected)
            {
                Log(LogLevel.Warn, "Unexpected NTRIP disconnect");
                State = NtripState.Disconnected;
            }
            else
            {
                State = NtripState.Inactive;

                if (_device is HemisphereReceiver hemisphereReceiver)
                {
                    hemisphereReceiver.LastCorrectionMatchTimeStamp = null;
                }
            }

            Disconnected?.Invoke(this, new NtripStreamDisconnectedEventArgs(unexpected));
        }

        public void Disconnect()
        {
            //Explicit user call to stop
            Disconnect(false, false);
        }

        /// <summary>
        /// With a stream, this unhooks its handlers, closes it if Connected, sets ConnectionState
        /// and raises Disconnected. Whether or not a stream exists, it then cancels the GGA loop
        /// and clears State and Connected. An external call (isInternal false) marks the session
        /// permanent so that later stream events do not reconnect.
        /// </summary>
        private void Disconnect(bool isInternal, bool unexpected)
        {
            if (!isInternal)
            {
                _isPermanantDisconnect = true;
            }

            if (_ntripStream != null)
            {
                Log(LogLevel.Info, "NTRIP disconnecting: {0}", _ntripStream.Mountpoint);

                _ntripStream.Disconnected -= OnNtripStreamDisconnected;
                _ntripStream.RtcmDataAvailable -= OnRtcmDataReceived;
                _device.GgaReceived -= OnGgaReceived;

                // Only a stream that finished connecting is closed; one that never connected is
                // just unhooked.
                if (Connected)
                {
                    //This line can throw so we dont want to split the following lines up
                    try
                    {
                        _ntripStream.Disconnect();
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e.Message, e);
                        Log(LogLevel.Error, e.Message);
                    }
                }
                ConnectionState = NtripConnectionState.Disconnected;
                RaiseDisconnected(unexpected);
            }
            else
            {
                //This is probably fine in normal circumstances, e.g. user toggles ntrip on and off really quickly
                if (Connected)
                {
                    Logger.Warn("NTRIP strip was null when disconnect requested");
                }
            }
            CancelGgaLoop();
            State = NtripState.Inactive;
            Connected = false;
        }

        /// <summary>
        /// Changes where RTCM data goes; with a null provider, OnRtcmDataReceived logs a warning
        /// for each block instead of sending it.
        /// </summary>
        public void UpdateDataProvider(IGnssDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        protected virtual void RaiseStateChanged()
        {
            // Copying the delegate first means the handler that was checked for null is the same
            // one that gets invoked.
            var stateChanged = StateChanged;
            if (stateChanged != null)
            {
                stateChanged(this, EventArgs.Empty);
            }
            else
            {
                Logger.DebugFormatted("No handlers to listen for NTRIP state change to {0}", State);
            }
        }

        protected void RaiseLogStatusChanged(LogLevel level, string message)
        {
            // Takes its own DateTime.Now, so the event's time can differ slightly from the
            // matching status list entry.
            RaiseLogStatusChanged(new Tuple<DateTime, LogLevel, string>(DateTime.Now, level, message));
        }

        protected virtual void RaiseLogStatusChanged(Tuple<DateTime, LogLevel, string> e)
        {
            var logStatusChanged = LogStatusChanged;
            if (logStatusChanged != null)
            {
                logStatusChanged(this, e);
            }
        }
    }
}
