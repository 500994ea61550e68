/*
 * Turns a byte stream from a GNSS data provider into position, fix-quality, satellite, battery and
 * status events. Provider callbacks only queue each received chunk into a blocking collection. A
 * long-running task started by InternalEnable drains that queue, splits the bytes into '$'-started
 * sentences, validates them and dispatches each one by message type. Parsed sentences accumulate
 * in a shared current string set until a newer UTC time or a repeated sentence closes it;
 * ProcessPosition then merges it into the last set and builds a GnssPosition. Enable and Disable
 * serialize on EnableLock and move Status between Disabled, Initializing and NoData, and a pause
 * event can hold the parser between bytes.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SELVEREN.Common.Logging;
using GARRINIX.Nmea;
using GARRINIX.Positioning;
using GARRINIX.Properties;
using GARRINIX.Units;

#endregion

namespace GARRINIX.Devices
{
    /// <summary>
    /// NMEA processing for a GPS device.
    /// </summary>
    public class NmeaGnssDevice : INmeaProcessor, INmeaGnssDevice
    {
        #region Constants and Fields

        readonly ILogger _logger;

        protected const int MaxBufferSize = 2048; // seems like over 1200 is the max.

        public const int MaxBadReceiveTimeCount = 5;

        /// <summary>
        /// Cap on how many GSV, GSA or unknown sentences the current set may hold. Once a list
        /// holds more than 64, the whole set is cleared before the next one is added, so a sender
        /// that never closes a set cannot grow it without bound.
        /// </summary>
        private const int MaxNmeaSentenceBufferSize = 64;

        private GnssPositionStatus _status;
        /// <summary>
        /// Assembles one sentence at a time from bytes. _bufferIndex is both the count of chars
        /// written and the next write slot. It is reset to 0 after each sentence, after a high-byte
        /// burst, or when it reaches MaxBufferSize.
        /// </summary>
        private readonly char[] _buffer = new char[MaxBufferSize];
        private int _bufferIndex;
        /// <summary>
        /// Queue between the provider's callback thread and the parsing task. It is recreated on
        /// each enable and marked complete on disable, which ends the consuming loop.
        /// </summary>
        private BlockingCollection<GnssDataReceivedEventArgs> _rawStrings;
        /// <summary>
        /// Stays null until Pause is first called; while it is reset, WaitIfPaused blocks the
        /// parser between bytes.
        /// </summary>
        private ManualResetEvent _pauseEvent;
        private Task _parsingThread;
        private CancellationTokenSource _cancellationTokenSource;
        private GnssSatelliteInfo _satelliteInfo;
        /// <summary>
        /// UTC time of the last sentence that carried one. It is used to estimate the update rate
        /// from successive time stamps, and it is supplied as the GPS time for sentences that have
        /// none.
        /// </summary>
        private DateTime? _lastTimeStamp;
        private IGnssDataProvider _dataProvider;
        /// <summary>
        /// Latest chunk handed in by the provider. LastReceiveTime reads it from other threads
        /// through a local copy.
        /// </summary>
        private GnssDataReceivedEventArgs _lastReceivedData;
        /// <summary>
        /// Chunk in which the current sentence's '$' arrived, so a sentence split across chunks is
        /// stamped with the receive time of its start. It is cleared when a sentence fails its
        /// checksum or parse, or when a byte above 127 shows up.
        /// </summary>
        private GnssDataReceivedEventArgs _startData;
        protected readonly object EnableLock = new object();
        /// <summary>
        /// Sentences collected for the position being assembled; the Process*Data methods add to it
        /// and decide when it is complete.
        /// </summary>
        private readonly NmeaStringSet _currentSet = new NmeaStringSet();
        /// <summary>
        /// Every completed set is passed to Combine on this object, and ProcessStringSet then reads
        /// this object instead of the set it was given. It also serves as the lock for that merge.
        /// </summary>
        private NmeaStringSet _lastStringSet = new NmeaStringSet();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Throws for a null provider; otherwise it subscribes to the provider through the
        /// DataProvider setter, which also raises DataProviderChanged.
        /// </summary>
        public NmeaGnssDevice(IGnssDataProvider dataProvider, ILogger logger) : this(logger)
        {
            if (dataProvider == null)
            {
                throw new ArgumentNullException("dataProvider");
            }

            UpdateDataProvider(dataProvider);
        }

        /// <summary>
        /// Leaves the provider unset; one can be assigned later through UpdateDataProvider or the
        /// INmeaProcessor.DataProvider property.
        /// </summary>
        public NmeaGnssDevice(ILogger logger)
        {
            _logger = logger;
        }

        #endregion

        #region INmeaProcessor Members

        public event EventHandler<EventArgs> DataProviderChanged;

        public event EventHandler<GnssDeviceErrorEventArgs> Error;

        public event EventHandler<GnssFixQualityChangedEventArgs> GnssFixQualityChanged;

        public event EventHandler<GnssPositionReceivedEventArgs> GnssPositionReceived;

        public event EventHandler<GnssPositionStatusChangedEventArgs> GnssPositionStatusChanged;

        public event EventHandler<GnssSatelliteInfoReceivedEventArgs> GnssSatelliteInfoReceived;

        public event EventHandler<BatteryInfoReceivedEventArgs> BatteryInfoReceived;

        public event EventHandler<AtlasDiagnosticInfoRecievedEventArgs> AtlasDiagnosticInfoReceived;

        public event EventHandler<NmeaGgaStringEventArgs> GgaReceived;

        public event EventHandler<NmeaEventArgs> NmeaChecksumFailed;
        public event EventHandler<NmeaEventArgs> NmeaParseFailed;
        public event EventHandler<NmeaEventArgs> NmeaReceived;

        /// <summary>
        /// Raised by ProcessPosition with each string set before that set is turned into a
        /// position.
        /// </summary>
        [Obsolete]
        public event EventHandler<NmeaEventArgs> NmeaStringSetReceived;

        /// <summary>
        /// Number of digits after the decimal point in the latitude text of the latest GGA that had
        /// one. For example, "4807.038" has length 8 with the point at index 4, giving 8 - 4 - 1 =
        /// 3.
        /// </summary>
        public int? NmeaPrecision { get; private set; }

        /// <summary>
        /// Checking Status under EnableLock keeps a repeated call or a concurrent enable from
        /// tearing the device down twice.
        /// </summary>
        public void Disable()
        {
            lock (EnableLock)
            {
                if (Status != GnssPositionStatus.Disabled)
                {
                    InternalDisable();
                }
            }
        }

        /// <summary>
        /// The status check happens under the lock, but InternalDisable runs later on a pool task
        /// after the lock is released. Callers must await the task before assuming the device is
        /// disabled. When the device is already disabled, the returned task does nothing.
        /// </summary>
        public Task DisableAsync()
        {
            lock (EnableLock)
            {
                if (Status != GnssPositionStatus.Disabled)
                {
                    return Task.Factory.StartNew(InternalDisable);
                }
            }

            return Task.Factory.StartNew(() => { });
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposal disables without checking Status, unlike Disable. InternalDisable null-checks
        /// the provider, queue, token source and task before touching each one.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only disable if we are Disposing; else, our
                // wrapper object might already have been freed.
                InternalDisable();
            }
        }

        /// <summary>
        /// The teardown order matters. The pause is released first so a parser blocked in
        /// WaitIfPaused can move on. The provider is then unsubscribed and disabled so no new data
        /// arrives. Next the queue is completed and the token cancelled so the consuming loop
        /// exits. Only after that does the method wait for the parsing task and dispose the token
        /// source. Waiting before cancelling would block on a parser still waiting for data.
        /// </summary>
        protected virtual void InternalDisable()
        {
            UnPause();

            if (DataProvider != null)
            {
                UnsubscribeDataProvider(DataProvider);
                DataProvider.Disable();
            }

            if (_rawStrings != null)
            {
                _rawStrings.CompleteAdding();
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
            }

            if (_parsingThread != null)
            {
                _parsingThread.Wait();
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
            }

            _parsingThread = null;
            _cancellationTokenSource = null;

            // Set last, so GnssPositionStatusChanged subscribers see Disabled only after the
            // parsing task has finished.
            Status = GnssPositionStatus.Disabled;
        }

        /// <summary>
        /// Marks the device Initializing under the lock before returning, so a second enable call
        /// sees a non-Disabled status and does nothing. The actual startup runs on a pool task, and
        /// any exception from InternalEnable surfaces through that task. Calls made when the device
        /// is not Disabled get a task that is already complete.
        /// </summary>
        public Task EnableAsync()
        {
            lock (EnableLock)
            {
                if (Status == GnssPositionStatus.Disabled)
                {
                    Status = GnssPositionStatus.Initializing;

                    return Task.Factory.StartNew(InternalEnable);
                }
            }

            return Task.Delay(0);
        }

        /// <summary>
        /// Runs startup on the caller's thread while holding EnableLock. If the device is not
        /// Disabled but has no queue or parsing task, for example while an EnableAsync startup has
        /// not yet created them, it raises Error with a FailedToEnableNmea exception instead of
        /// starting again.
        /// </summary>
        public void Enable()
        {
            lock (EnableLock)
            {
                if (Status == GnssPositionStatus.Disabled)
                {
                    Status = GnssPositionStatus.Initializing;
                    InternalEnable();
                }
                else
                {
                    if (_rawStrings == null || _parsingThread == null)
                    {
                        RaiseError(
                            new GnssDeviceErrorEventArgs(new InvalidOperationException(Resources.FailedToEnableNmea),
                                                        true));
                        return;
                    }

                    if (IsEnabled)
                    {
                        _logger.Debug("NMEA device already was enabled previously");
                    }
                }
            }
        }

        /// <summary>
        /// Elapsed time carried by the latest received chunk, or zero before any data has arrived.
        /// </summary>
        public TimeSpan LastReceiveTime
        {
            get
            {
                GnssDataReceivedEventArgs lastReceivedData = _lastReceivedData;
                if (lastReceivedData != null)
                {
                    return lastReceivedData.ReceiveTimeElapsed;
                }

                return new TimeSpan();
            }
        }

        /// <summary>
        /// Set from the gap between successive sentence time stamps in ProcessRawNmeaString, and
        /// from the gap between string-set receive times in ProcessStringSet.
        /// </summary>
        public ReceiverUpdateRates EstimatedUpdateRate { get; protected set; }

        /// <summary>
        /// The queue, token source and parsing task are created before the provider is enabled, so
        /// a consumer exists before data starts arriving. If the provider throws while enabling,
        /// the method runs a full InternalDisable and rethrows. A missing provider is only logged;
        /// data can then arrive only through ProcessRawNmeaData or a provider set later.
        /// </summary>
        protected virtual void InternalEnable()
        {
            _logger.Debug("Enabling NMEA processing");

            Status = GnssPositionStatus.NoData;

            // also start our processing if it's not already running.
            _rawStrings = new BlockingCollection<GnssDataReceivedEventArgs>();
            _cancellationTokenSource = new CancellationTokenSource();
            // LongRunning asks the scheduler for a dedicated thread, since ProcessRawStrings
            // blocks for the whole time the device is enabled.
            _parsingThread = Task.Factory.StartNew(ProcessRawStrings, TaskCreationOptions.LongRunning);

            try
            {
                if (DataProvider == null)
                {
                    _logger.Info("DataProvider was not set when NMEA processing was enabled.");
                }

                if (DataProvider != null && !DataProvider.IsEnabled)
                {
                    DataProvider.Enable();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                InternalDisable();
                throw;
            }
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Swapping providers unsubscribes the old one before subscribing the new one, so only one
        /// provider feeds the handlers. Assigning the same instance again does nothing and raises
        /// no event. The old provider is not disabled here.
        /// </summary>
        protected internal IGnssDataProvider DataProvider
        {
            get { return _dataProvider; }
            set
            {
                if (_dataProvider != value)
                {
                    // unsubscribe from provider
                    if (_dataProvider != null)
                    {
                        UnsubscribeDataProvider(_dataProvider);
                    }

                    _dataProvider = value;
                    // subscribe to provider
                    if (value != null)
                    {
                        value.DataReceived += WhenDataIsReceived;
                        value.Error += WhenErrorIsReceived;
                        value.PulseReceived += WhenPulseReceieved;
                    }

                    RaiseDataProviderChanged();
                }
            }
        }

        /// <summary>
        /// Explicit interface member that routes through the protected property, so interface
        /// callers get the same subscription handling and DataProviderChanged event.
        /// </summary>
        IGnssDataProvider INmeaProcessor.DataProvider
        {
            get { return DataProvider; }
            set { DataProvider = value; }
        }

        private void RaiseDataProviderChanged()
        {
            if (DataProviderChanged != null)
                DataProviderChanged(this, new EventArgs());
        }

        public int DiffRefStationId { get; protected set; }

        public FixQuality FixQuality { get; protected set; }

        public FixType FixType { get; protected set; }

        public GnssPosition Position { get; protected set; }

        /// <summary>
        /// Every assignment raises GnssSatelliteInfoReceived, even when the new value equals the
        /// old one.
        /// </summary>
        public GnssSatelliteInfo SatelliteInfo
        {
            get { return _satelliteInfo; }
            protected set
            {
                _satelliteInfo = value;
                RaiseGnssSatelliteInfoReceived(new GnssSatelliteInfoReceivedEventArgs(value));
            }
        }

        /// <summary>
        /// Unlike the other raisers, this one logs a warning when no handler is attached.
        /// </summary>
        protected virtual void RaiseGnssSatelliteInfoReceived(GnssSatelliteInfoReceivedEventArgs args)
        {
            var handler = GnssSatelliteInfoReceived;
            if (handler != null)
                handler(this, args);
            else
                _logger.Warn(string.Format("GNSS satellite info received, but no handlers are registered: {0}",
                                          args.GnssSatelliteInfo));
        }

        protected virtual void RaiseBatteryInfoReceived(BatteryInfoReceivedEventArgs args)
        {
            var handler = BatteryInfoReceived;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void RaiseAtlasDiagnosticInfoReceived(AtlasDiagnosticInfoRecievedEventArgs args)
        {
            var handler = AtlasDiagnosticInfoReceived;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void RaiseGnssFixQualityChanged(GnssFixQualityChangedEventArgs args)
        {
            var handler = GnssFixQualityChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void RaiseGnssPositionReceived(GnssPositionReceivedEventArgs args)
        {
            var handler = GnssPositionReceived;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises GnssPositionStatusChanged only on an actual change, so setting the same status
        /// twice fires once.
        /// </summary>
        public GnssPositionStatus Status
        {
            get { return _status; }
            protected set
            {
                if (_status != value)
                {
                    _status = value;
                    RaiseGnssPositionStatusChanged(new GnssPositionStatusChangedEventArgs(value));
                }
            }
        }

        protected virtual void RaiseGnssPositionStatusChanged(GnssPositionStatusChangedEventArgs args)
        {
            var handler = GnssPositionStatusChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// True once a parsing task exists and the provider, if there is one, reports itself
        /// enabled. With no provider, it is true as soon as the parser runs.
        /// </summary>
        public bool IsEnabled
        {
            get { return _parsingThread != null && (DataProvider == null || DataProvider.IsEnabled); }
        }

        #endregion

        protected internal void UpdateDataProvider(IGnssDataProvider dataProvider)
        {
            DataProvider = dataProvider;
        }

        /// <summary>
        /// Empty hook for subclasses; it is still subscribed and unsubscribed together with the
        /// provider.
        /// </summary>
        protected virtual void WhenPulseReceieved(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs on whatever thread the provider raises DataReceived on, and only queues the chunk,
        /// leaving parsing to ProcessRawStrings. Adding to a queue marked complete throws
        /// InvalidOperationException, and the queue is null before the first enable, which throws
        /// NullReferenceException. Both are logged and reported through Error rather than thrown
        /// back to the provider.
        /// </summary>
        protected virtual void WhenDataIsReceived(object sender, GnssDataReceivedEventArgs e)
        {
            _lastReceivedData = e;

            try
            {
                _rawStrings.TryAdd(e);
            }
            catch (InvalidOperationException ioe)
            {
                _logger.Debug("Failed to add received gps data to the raw strings collection.");
                _logger.Debug(ioe);
                RaiseError(new GnssDeviceErrorEventArgs(ioe, false));
            }
            catch (NullReferenceException nre)
            {
                _logger.Debug("Failed to add received gps data to the raw strings collection.");
                _logger.Debug(nre);
                RaiseError(new GnssDeviceErrorEventArgs(nre, false));
            }
        }

        private void WhenErrorIsReceived(object sender, GnssDeviceErrorEventArgs e)
        {
            RaiseError(e);
        }

        private void UnsubscribeDataProvider(IGnssDataProvider dataProvider)
        {
            if (dataProvider != null)
            {
                dataProvider.DataReceived -= WhenDataIsReceived;
                dataProvider.Error -= WhenErrorIsReceived;
                dataProvider.PulseReceived -= WhenPulseReceieved;
            }
        }

        /// <summary>
        /// Body of the parsing task. GetConsumingEnumerable blocks until new chunks arrive. It ends
        /// when CompleteAdding is called, or throws OperationCanceledException when the token is
        /// cancelled, which is only logged. An exception from a single chunk is reported with the
        /// flag false and the loop continues. An exception escaping the loop itself ends the task
        /// and is reported with true.
        /// </summary>
        protected void ProcessRawStrings()
        {
            try
            {
                _logger.Debug("Starting thread to process raw NMEA strings.");

                // this method ends when the collection is marked complete.
                foreach (var lineData in _rawStrings.GetConsumingEnumerable(_cancellationTokenSource.Token))
                {
                    try
                    {
                        ProcessRawString(lineData);
                    }
                    catch (Exception e)
                    {
                        RaiseError(new GnssDeviceErrorEventArgs(e, false));
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _logger.Debug("NMEA string parsing cancelled.");
            }
            catch (ObjectDisposedException ode)
            {
                _logger.Debug("An error occurred while parsing NMEA strings.");
                _logger.Debug(ode);
                RaiseError(new GnssDeviceErrorEventArgs(ode, true));
            }
            catch (Exception ex)
            {
                _logger.Debug("An unknown occurred while parsing NMEA strings.");
                _logger.Debug(ex);
                RaiseError(new GnssDeviceErrorEventArgs(ex, true));
            }
            finally
            {
                _logger.Debug("Ending ProcessRawStrings method.");
            }
        }

        /// <summary>
        /// Byte-level framer. Raw Data is preferred over DecodedString, and a decoded string is
        /// narrowed char by char to its low byte. Bytes collect in _buffer until a '\n', or a '$'
        /// arriving while the buffer is non-empty, closes the sentence. The trimmed text is then
        /// checked, verified against its checksum unless proprietary, and passed on. Because
        /// _buffer and _bufferIndex persist across calls, one sentence may span several chunks.
        /// </summary>
        private void ProcessRawString(GnssDataReceivedEventArgs e)
        {
            IEnumerable<byte> data;

            if (e.Data != null)
            {
                // there is data as a byte[], could be encoded in something - need to decode it first.
                data = e.Data;
            }
            else if (e.DecodedString != null)
            {
                // there is no data, only a decoded string - don't need to decode it, but need to iterate all chars
                data = new byte[e.DecodedString.Length];
                for (int dataIndex = 0; dataIndex < e.DecodedString.Length; ++dataIndex)
                {
                    ((byte[])data)[dataIndex] = (byte)e.DecodedString[dataIndex];
                }
            }
            else
            {
                _logger.Debug("NO DATA found in GNSS data received args");
                return;
            }

            foreach (byte b in data)
            {
                // Checked for every byte, so a pause takes effect in the middle of a chunk or a
                // sentence.
                WaitIfPaused();

                if (b == '$')
                    // our NMEA sentences start with a $, if we happen to have started recording in the middle of one, start over with this one.
                    _startData = e;

                // Example: with "$GPGGA,...*47\r" buffered, a following '\n' closes the sentence,
                // Trim drops the '\r', and the buffer restarts empty. If a new '$' arrives first
                // instead, the partial sentence is closed and that '$' becomes the first char of
                // the next one.
                if (b == '\n' || (b == '$' && _bufferIndex > 0))
                {
                    // drop the trailing \r which is always before the \n which we ignored.
                    int length = _bufferIndex;

                    // cache this b/c reset below could show up async.
                    bool preserveStartChar = b == '$';

                    // trim the buffer to chop off extra characters.
                    string nmeaString = new string(_buffer, 0, length).Trim();

                    bool isProprietary;
                    // Text not recognised as NMEA drops Status to NoData and is reported with its
                    // raw bytes. A standard sentence with a bad checksum is reported through the
                    // checksum event instead. Proprietary sentences skip the checksum test.
                    if (NmeaString.IsNmeaString(nmeaString, out isProprietary))
                    {
                        if (!isProprietary && !NmeaString.HasValidChecksum(nmeaString))
                        {
                            _startData = null;
                            RaiseNmeaChecksumFailed(new NmeaEventArgs(nmeaString, (byte[])null, null));
                        }
                        else
                        {
                            // Stamped with the receive time of the chunk that held the sentence's
                            // '$' when known, otherwise with the current chunk's receive time.
                            ProcessRawNmeaString(nmeaString, _startData?.ReceiveTime ?? e.ReceiveTime);
                        }
                    }
                    else
                    {
                        Status = GnssPositionStatus.NoData;
                        _startData = null;
                        RaiseNmeaParseFailed(new NmeaEventArgs(nmeaString, GetRawDataFromBuffer(), null, null));
                    }

                    _bufferIndex = 0;

                    if (preserveStartChar)
                    {
                        // this is the $ we just ignored.
                        _buffer[_bufferIndex] = (char)b;
                        ++_bufferIndex;
                    }
                }
                else
                {
                    _buffer[_bufferIndex] = (char)b;
                    ++_bufferIndex;

                    // sometimes the buffer can collect insane amounts of data for an NMEA sentence.
                    // this is possible when the rates being received are very high.
                    if (b > 127)
                    {
                        // if it appears to not be an NMEA string, attempt to raise an error 
                        // and kick out the NMEA data chunk.

                        _startData = null;

                        // A byte above 127 marks non-NMEA data. Once more than 10 chars have piled
                        // up, they are reported with their raw bytes and dropped. Shorter runs
                        // stay in the buffer until the next delimiter or a later high byte flushes
                        // them.
                        if (_bufferIndex > 10)
                        {
                            RaiseNmeaParseFailed(new NmeaEventArgs(string.Empty, GetRawDataFromBuffer()));
                            _bufferIndex = 0;
                        }
                    }

                    // Reaching 2048 chars with no delimiter flushes the buffer as a parse failure
                    // with a fixed message, so the next write stays inside the array.
                    if (_bufferIndex == MaxBufferSize)
                    {
                        _logger.Debug("Resetting NMEA string buffer");

                        RaiseNmeaParseFailed(
                            new NmeaEventArgs(DateTime.UtcNow,
                                             new List<string>
                                             {
                                                 new string(_buffer, 0, _bufferIndex),
                                                 Resources.NmeaParseFailMessage
                                             }, null));
                        _bufferIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the first _bufferIndex chars back to bytes for failure events, so it must run
        /// before _bufferIndex is reset.
        /// </summary>
        private byte[] GetRawDataFromBuffer()
        {
            List<byte> data = new List<byte>();
            for (int index = 0; index < _bufferIndex; ++index)
            {
                data.Add((byte)_buffer[index]);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Feeds a chunk through the same queue as provider data, so it only takes effect while the
        /// queue is open.
        /// </summary>
        public void ProcessRawNmeaData(GnssDataReceivedEventArgs e)
        {
            WhenDataIsReceived(this, e);
        }

        /// <summary>
        /// Adds timing to a validated sentence. A sentence with its own time stamp updates
        /// _lastTimeStamp and, if later than the previous stamp, EstimatedUpdateRate; stamps of
        /// 12:00:00.0 then 12:00:00.2 give 200 ms. A sentence without a stamp inherits the last
        /// known one as its GPS time. NmeaReceived fires before the type-specific processing.
        /// </summary>
        protected internal virtual void ProcessRawNmeaString(string nmeaString, DateTime? receiveTime = null)
        {
            // Callers that pass no receive time get the current UTC time.
            DateTime localReceiveTime = receiveTime ?? DateTime.UtcNow;

            string message = NmeaString.GetMessage(nmeaString);

            DateTime timeStamp;
            DateTime? gpsTime;
            if (NmeaString.TryGetTimeStamp(message, nmeaString, out timeStamp))
            {
                if (_lastTimeStamp != null)
                {
                    TimeSpan span = timeStamp - _lastTimeStamp.Value;
                    if (span.TotalMilliseconds > 0)
                    {
                        EstimatedUpdateRate = ReceiverUpdateRateExtensions.FromMilliseconds(
                            span.TotalMilliseconds);
                    }
                }

                _lastTimeStamp = timeStamp;
                gpsTime = timeStamp;
            }
            else
            {
                gpsTime = _lastTimeStamp;
            }

            RaiseNmeaReceived(new NmeaEventArgs(nmeaString, gpsTime, localReceiveTime));
            ProcessNmeaString(message, nmeaString, localReceiveTime, gpsTime);
        }

        /// <summary>
        /// Dispatches on the message type. Each known type is parsed into its typed class and
        /// handed to its Process*Data method; RD1 parsing passes an extra true flag, and anything
        /// else is parsed generically. A failed parse raises NmeaParseFailed without raw bytes. The
        /// set's receive time is kept at the earliest value seen, so the set reflects when its
        /// first sentence arrived.
        /// </summary>
        protected internal virtual void ProcessNmeaString(string message, string rawString, DateTime localReceiveTime,
                                                          DateTime? gpsTime)
        {
            if (_currentSet.ReceiveTime == null || (_currentSet.ReceiveTime > localReceiveTime))
            {
                _currentSet.ReceiveTime = localReceiveTime;
            }

            switch (message)
            {
                case "GGA":
                    NmeaStringGga gga;
                    if (NmeaString.TryParseString(rawString, out gga))
                    {
                        ProcessGgaData(gga, localReceiveTime);
                    }
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;
                case "GSA":
                    NmeaStringGsa gsa;
                    if (NmeaString.TryParseString(rawString, out gsa))
                        ProcessGsaData(gsa, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));
                    break;

                case "GSV":
                    NmeaStringGsv gsv;
                    if (NmeaString.TryParseString(rawString, out gsv))
                        ProcessGsvData(gsv, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;

                case "GLL":
                    NmeaStringGll gll;
                    if (NmeaString.TryParseString(rawString, out gll))
                        ProcessGllData(gll, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;

                case "RMC":
                    NmeaStringRmc rmc;
                    if (NmeaString.TryParseString(rawString, out rmc))
                        ProcessRmcData(rmc, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;

                case "VTG":
                    NmeaStringVtg vtg;
                    if (NmeaString.TryParseString(rawString, out vtg))
                        ProcessVtgData(vtg, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;

                case "GBS":
                    NmeaStringGbs gbs;
                    if (NmeaString.TryParseString(rawString, out gbs))
                        ProcessGbsData(gbs, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;

                case "GST":
                    NmeaStringGst gst;
                    if (NmeaString.TryParseString(rawString, out gst))
                        ProcessGstData(gst, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;

                case "RRE":
                    NmeaStringRre rre;
                    if (NmeaString.TryParseString(rawString, out rre))
                        ProcessRreData(rre, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;

                case "GNS":
                    NmeaStringGns gns;
                    if (NmeaString.TryParseString(rawString, out gns))
                        ProcessGnsData(gns, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;

                case "PJSI":
                    NmeaStringPjsi pjsi;
                    if (NmeaString.TryParseString(rawString, out pjsi))
                        ProcessPjsiData(pjsi, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));
                    break;

                case "RD1":
                    NmeaStringJascD1 jascD1;
                    if (NmeaString.TryParseString(rawString, out jascD1, true))
                        ProcessJascD1Data(jascD1, localReceiveTime);
                    else RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));
                    break;

                default:
                    NmeaString generic;
                    if (NmeaString.TryParseString(rawString, out generic))
                    {
                        ProcessUnknownNmeaData(generic, localReceiveTime);
                    }
                    else
                        RaiseNmeaParseFailed(new NmeaEventArgs(rawString, (byte[])null, null));

                    break;
            }
        }

        /// <summary>
        /// RRE only contributes accuracy data and never closes a set.
        /// </summary>
        protected virtual void ProcessRreData(NmeaStringRre rre, DateTime localReceiveTime)
        {
            _currentSet.Add(rre, localReceiveTime);
        }

        protected NmeaStringSet CurrentNmeaStringSet
        {
            get
            {
                return _currentSet;
            }
        }

        /// <summary>
        /// Unknown sentences are kept in Other. Once it holds more than 64, the whole current set
        /// is cleared, including any position sentences, before the new one is added.
        /// </summary>
        protected virtual void ProcessUnknownNmeaData(NmeaString generic, DateTime localReceiveTime)
        {
            // if they keep sending stuff and we're not emptying out, empty it out.
            if (_currentSet.Other.Count > MaxNmeaSentenceBufferSize)
            {
                _currentSet.Clear();
            }

            _currentSet.AddOther(generic, localReceiveTime);
        }

        /// <summary>
        /// GBS, GST, GNS, GLL, GGA and RMC close the set when their UTC time is later than the
        /// set's TimeStamp. The old set is turned into a position, cleared, and restarted at this
        /// sentence's receive and UTC times. For example, a GBS at 12:00:01 publishes a 12:00:00
        /// set first. A set with no TimeStamp makes the lifted comparison false, so it is not
        /// closed by time.
        /// </summary>
        protected virtual void ProcessGbsData(NmeaStringGbs gbs, DateTime localReceiveTime)
        {
            // this indicates a new position set when the times don't match.
            if (gbs.UtcTime.HasValue && gbs.UtcTime > _currentSet.TimeStamp)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();
                _currentSet.ReceiveTime = localReceiveTime;
                _currentSet.TimeStamp = gbs.UtcTime.Value;
            }

            _currentSet.Add(gbs, localReceiveTime);
        }

        /// <summary>
        /// Same time-based closing as GBS. A GST with the same time as the set is simply added to
        /// it.
        /// </summary>
        protected virtual void ProcessGstData(NmeaStringGst gst, DateTime localReceiveTime)
        {
            // this indicates a new position set when the times don't match.
            if (gst.UtcTime.HasValue && gst.UtcTime > _currentSet.TimeStamp)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();
                _currentSet.ReceiveTime = localReceiveTime;
                _currentSet.TimeStamp = gst.UtcTime.Value;
            }

            _currentSet.Add(gst, localReceiveTime);
        }

        protected virtual void ProcessVtgData(NmeaStringVtg vtg, DateTime localReceiveTime)
        {
            // virtually never ends up in a new string set
            _currentSet.Add(vtg, localReceiveTime);
        }

        /// <summary>
        /// Two closing rules apply in order. A later UTC time closes the set, and then an RMC
        /// already in the set closes it, so each set holds at most one RMC. After a time-based
        /// close the new set has no RMC yet, so one sentence does not close two sets.
        /// </summary>
        protected virtual void ProcessRmcData(NmeaStringRmc rmc, DateTime localReceiveTime)
        {
            // this indicates a new position set when the times don't match.
            if (rmc.UtcTime.HasValue && rmc.UtcTime > _currentSet.TimeStamp)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();

                _currentSet.ReceiveTime = localReceiveTime;
                _currentSet.TimeStamp = rmc.UtcTime.Value;
            }

            // if they keep sending the same thing start over
            if (_currentSet.Rmc != null)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();
                if (rmc.UtcTime.HasValue)
                    _currentSet.TimeStamp = rmc.UtcTime.Value;

                _currentSet.ReceiveTime = localReceiveTime;
            }

            _currentSet.Add(rmc, localReceiveTime);
        }

        /// <summary>
        /// GNS closes a set only by time, so several GNS sentences, for example one per talker, can
        /// share a set.
        /// </summary>
        protected virtual void ProcessGnsData(NmeaStringGns gns, DateTime localReceiveTime)
        {
            // this indicates a new position set when the times don't match.
            if (gns.UtcTime.HasValue && gns.UtcTime > _currentSet.TimeStamp)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();
                _currentSet.ReceiveTime = localReceiveTime;
                _currentSet.TimeStamp = gns.UtcTime.Value;
            }

            _currentSet.Add(gns, localReceiveTime);
        }

        /// <summary>
        /// Battery details from PJSI are published immediately, not when the set closes.
        /// </summary>
        protected virtual void ProcessPjsiData(NmeaStringPjsi pjsi, DateTime localReceiveTime)
        {
            _currentSet.Add(pjsi, localReceiveTime);

            RaiseBatteryInfoReceived(
                new BatteryInfoReceivedEventArgs(
                    new BatteryInfo(pjsi.BatteryPercentage, pjsi.BatteryStatus, pjsi.BatteryId)));
        }

        /// <summary>
        /// The RD1 sentence is kept in the set and also forwarded at once as a diagnostic event.
        /// </summary>
        protected virtual void ProcessJascD1Data(NmeaStringJascD1 jascD1, DateTime localReceiveTime)
        {
            _currentSet.Add(jascD1, localReceiveTime);
            RaiseAtlasDiagnosticInfoReceived(new AtlasDiagnosticInfoRecievedEventArgs(jascD1));
        }

        /// <summary>
        /// Same two closing rules as RMC, which keeps at most one GLL per set.
        /// </summary>
        protected virtual void ProcessGllData(NmeaStringGll gll, DateTime localReceiveTime)
        {
            // this indicates a new position set when the times don't match.
            if (gll.UtcTime.HasValue && gll.UtcTime > _currentSet.TimeStamp)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();
                _currentSet.ReceiveTime = localReceiveTime;
                _currentSet.TimeStamp = gll.UtcTime.Value;
            }

            // if they keep sending the same thing start over
            if (_currentSet.Gll != null)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();
                if (gll.UtcTime.HasValue)
                    _currentSet.TimeStamp = gll.UtcTime.Value;

                _currentSet.ReceiveTime = localReceiveTime;
            }

            _currentSet.Add(gll, localReceiveTime);
        }

        /// <summary>
        /// GSV arrives as numbered parts per talker. Seeing a part number and talker already in the
        /// set means a new cycle has begun, so satellite info is rebuilt from the collected GSA and
        /// GSV lists and published. The set is closed as a position only when it has no TimeStamp;
        /// a set with a time waits for a time-stamped sentence to close it. In either case the new
        /// GSV is then added.
        /// </summary>
        protected virtual void ProcessGsvData(NmeaStringGsv gsv, DateTime localReceiveTime)
        {
            if (_currentSet.Gsv.Count > MaxNmeaSentenceBufferSize)
            {
                _currentSet.Clear();
            }
            // they keep sending the same one start over
            if (_currentSet.Gsv.Any(s => s.MessageNumber == gsv.MessageNumber && s.Talker == gsv.Talker))
            {
                var satInfo = new GnssSatelliteInfo(_currentSet.Gsa, _currentSet.Gsv);
                SatelliteInfo = satInfo;
                if (_currentSet.TimeStamp == null)
                {
                    ProcessPosition(_currentSet);
                    _currentSet.Clear();
                }
            }

            _currentSet.AddGsv(gsv, localReceiveTime);
        }

        /// <summary>
        /// Satellite info is published from GSA once more than one GSV and more than one GSA have
        /// been collected, and either no GGA, RMC or GNS is present or more than two GSAs have
        /// arrived. As in GSV handling, the set is closed as a position only when it has no
        /// TimeStamp. The 64-entry cap is checked after that, before the new GSA is added.
        /// </summary>
        protected virtual void ProcessGsaData(NmeaStringGsa gsa, DateTime localReceiveTime)
        {
            // they keep sending the same one start over
            if (_currentSet.Gsv.Count > 1 && _currentSet.Gsa.Count > 1)
            {
                // short circuit is there's an accompanying GGA, RMC or GNS - because they contain a time stamp.
                if (_currentSet.Gga == null && _currentSet.Rmc == null && _currentSet.Gns == null
                    || _currentSet.Gsa.Count > 2) // we send the trailing GSA of current system...
                {
                    var satInfo = new GnssSatelliteInfo(_currentSet.Gsa, _currentSet.Gsv);
                    SatelliteInfo = satInfo;
                    if (_currentSet.TimeStamp == null)
                    {
                        ProcessPosition(_currentSet);
                        _currentSet.Clear();
                    }
                }
            }

            // if they keep sending stuff and we're not emptying out, empty it out.
            if (_currentSet.Gsa.Count > MaxNmeaSentenceBufferSize)
            {
                _currentSet.Clear();
            }

            _currentSet.AddGsa(gsa, localReceiveTime);
        }

        /// <summary>
        /// A latitude without a '.', or one starting with '.', leaves NmeaPrecision unchanged. The
        /// method then applies the same two closing rules as RMC, so each set holds at most one
        /// GGA, and raises GgaReceived after adding the sentence.
        /// </summary>
        protected virtual void ProcessGgaData(NmeaStringGga gga, DateTime localReceiveTime)
        {
            int? decimalIndex = gga?.Latitude.IndexOf('.');
            if (decimalIndex != null && decimalIndex > 0)
            {
                int len = gga.Latitude.Length;
                NmeaPrecision = len - decimalIndex - 1;
            }

            // this indicates a new position set when the times don't match.
            if (gga.UtcTime.HasValue && gga.UtcTime > _currentSet.TimeStamp)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();
                _currentSet.ReceiveTime = localReceiveTime;
                _currentSet.TimeStamp = gga.UtcTime.Value;
            }

            // if they keep sending the same one start over
            if (_currentSet.Gga != null)
            {
                ProcessPosition(_currentSet);
                _currentSet.Clear();
                if (gga.UtcTime.HasValue)
                {
                    _currentSet.TimeStamp = gga.UtcTime.Value;
                }

                _currentSet.ReceiveTime = localReceiveTime;
            }

            _currentSet.Add(gga, localReceiveTime);

            RaiseGgaReceived(gga, localReceiveTime);
        }

        protected void RaiseGgaReceived(NmeaStringGga gga, DateTime localReceiveTime)
        {
            GgaReceived?.Invoke(this, new NmeaGgaStringEventArgs(gga, localReceiveTime));
        }

        /// <summary>
        /// Processes a set of NMEA strings as a position and creates (or updates) an existing <see cref="GnssPosition"/>.
        /// </summary>
        /// <param name="stringSet"></param>
        protected virtual GnssPosition ProcessPosition(NmeaStringSet stringSet)
        {
            // Subscribers receive the set's own strings and times before ProcessStringSet combines
            // it into _lastStringSet.
            RaiseNmeaStringSetReceived(new NmeaEventArgs(stringSet.TimeStamp, stringSet.AllStrings, null, stringSet.ReceiveTime));

            GnssPosition position = ProcessStringSet(stringSet);
            // A null result stops here only when there has never been a position. Once one exists,
            // a set without position data sets Position to null and raises GnssPositionReceived
            // with a null position.
            if (Position == null && position == null)
                return null;

            // save off our position
            Position = position;

            // we have the most recently applicable data, create a position
            try
            {
                // A throwing position handler is logged here, so its exception does not reach the
                // parsing loop.
                RaiseGnssPositionReceived(new GnssPositionReceivedEventArgs(position));
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
            }

            return position;
        }

        #region Update Rate Handling
        /// <summary>
        /// Builds a position from the merged set. The position source is chosen in the order GGA,
        /// RMC, GLL, then a GN-talker GNS with a latitude. Speed, heading, accuracy, fix type and
        /// satellite counts are layered on afterwards, and any fix-quality change is raised at the
        /// end. The receive-time update-rate estimate runs only while no sentence time stamp has
        /// been seen or the estimate is One.
        /// </summary>
        protected virtual GnssPosition ProcessStringSet(NmeaStringSet stringSet)
        {
            // calculate update rate
            if (EstimatedUpdateRate == ReceiverUpdateRates.One || _lastTimeStamp == null)
            {
                // Compares this set's receive time with the one _lastStringSet held before this
                // set is combined in; for example, 1000 ms apart gives FromMilliseconds(1000). The
                // span is null when either time is null, and then the estimate is skipped.
                if (_lastStringSet.ReceiveTime != stringSet.ReceiveTime)
                {
                    var span = stringSet.ReceiveTime - _lastStringSet.ReceiveTime;
                    if (span != null)
                    {
                        ReceiverUpdateRates calculatedRate =
                            ReceiverUpdateRateExtensions.FromMilliseconds(span.Value.TotalMilliseconds);
                        if (calculatedRate != EstimatedUpdateRate)
                        {
                            _logger.DebugFormatted("Estimated update rate changed from {0} to {1}",
                                EstimatedUpdateRate, calculatedRate);

                            EstimatedUpdateRate = calculatedRate;
                        }
                    }
                }
            }
            // From here on, the code reads _lastStringSet after Combine rather than the set that
            // was passed in.
            lock (_lastStringSet)
            {
                _lastStringSet.Combine(stringSet);
                stringSet = _lastStringSet;
            }

            DateTime? timestamp;
            GnssPosition position;
            // GGA is preferred because it brings altitude, fix quality, differential data and a
            // satellite count. RMC and GLL give only a horizontal position, with NaN altitude.
            if (stringSet.Gga?.UtcTime != null)
            {
                position = new GnssPosition(stringSet.Gga.UtcTime.Value, stringSet.Gga.Latitude, stringSet.Gga.Longitude,
                                            stringSet.Gga.NorthSouthIndicator,
                                            stringSet.Gga.EastWestIndicator, stringSet.Gga.MslAltitude)
                               {
                                   //These don't always coincide.
                                   GeoidalAltitude = stringSet.Gga.GeoidSeparation,
                                   FixQuality = stringSet.Gga.FixQuality,
                                   AgeOfDifferentialCorrection = stringSet.Gga.AgeOfDiffCorr,
                                   DifferentialReferenceStationId = stringSet.Gga.DiffRefStationId,
                                   Accuracy = new GnssPositionAccuracy(),
                                   ReceiveTime = stringSet.ReceiveTime
                               };

                if (stringSet.Gga.SatelitesUsed != null)
                    position.SatellitesInFix = stringSet.Gga.SatelitesUsed.Value;

                timestamp = stringSet.Gga.UtcTime;
                // the set is most complete
            }
            else if (stringSet.Rmc != null && stringSet.Rmc.UtcTime != null)
            {
                position = new GnssPosition(stringSet.Rmc.UtcTime.Value, stringSet.Rmc.Latitude, stringSet.Rmc.Longitude,
                                            stringSet.Rmc.NorthSouthIndicator,
                                            stringSet.Rmc.EastWestIndicator, double.NaN)
                {
                    Accuracy = new GnssPositionAccuracy(),
                    ReceiveTime = stringSet.ReceiveTime
                };

                timestamp = stringSet.Rmc.UtcTime;
            }
            else if (stringSet.Gll != null && stringSet.Gll.UtcTime != null)
            {
                position = new GnssPosition(stringSet.Gll.UtcTime.Value, stringSet.Gll.Latitude, stringSet.Gll.Longitude,
                                            stringSet.Gll.NorthSouthIndicator,
                                            stringSet.Gll.EastWestIndicator, double.NaN)
                {
                    Accuracy = new GnssPositionAccuracy(),
                    ReceiveTime = stringSet.ReceiveTime
                };

                timestamp = stringSet.Gll.UtcTime;
            }
            else if (stringSet.Gns.Count > 0 && stringSet.Gns.Count(s => !string.IsNullOrEmpty(s.Latitude) && s.Talker == "GN") > 0)
            {
                //Check for GN (Combo with of multiple satellite systems) else use GPGNS
                NmeaStringGns nmeaStringGns = stringSet.Gns.First(s => !string.IsNullOrEmpty(s.Latitude) && s.Talker == "GN");

                position = new GnssPosition(nmeaStringGns.UtcTime ?? DateTime.UtcNow, nmeaStringGns.Latitude, nmeaStringGns.Longitude,
                            nmeaStringGns.NorthSouthIndicator, nmeaStringGns.EastWestIndicator, nmeaStringGns.AntennaAltitude ?? double.NaN)
                {
                    FixQuality = GnsModeToFix(nmeaStringGns.GpsMode),
                    AgeOfDifferentialCorrection = nmeaStringGns.AgeOfDiffCorr,
                    DifferentialReferenceStationId = nmeaStringGns.DiffRefStationId,
                    Accuracy = new GnssPositionAccuracy(),
                    ReceiveTime = stringSet.ReceiveTime
                };

                if (nmeaStringGns.SatsInPosition != null)
                {
                    position.SatellitesInFix = nmeaStringGns.SatsInPosition.Value;
                }

                timestamp = nmeaStringGns.UtcTime;
            }
            else
            {
                timestamp = null;
                position = null; // never had a GGA with positions.
            }

            if (timestamp != null)
            {
                stringSet.TimeStamp = timestamp.Value;
            }

            // don't overwrite a real time stamp with null.
            if (_lastTimeStamp == null)
                _lastTimeStamp = timestamp;

            bool changedFixQuality = false;
            if (position != null)
            {
                // Starts from the current FixType, so it changes only when a GSA is present.
                FixType fixType = FixType;
                FixQuality? fixQuality = null;

                // there is an active GGA - use this data
                if (stringSet.Rmc != null)
                {
                    position.Speed = new Speed {Knots = stringSet.Rmc.SpeedOverGround ?? 0}
;
                    position.TrueHeading = stringSet.Rmc.CourseOverGround;
                }

                // VTG is applied after RMC, so when both are present VTG's metric speed and true
                // course win; VTG also supplies the magnetic heading. A missing speed in either
                // sentence becomes 0.
                if (stringSet.Vtg != null)
                {
                    position.Speed = new Speed {KilometersPerHour = stringSet.Vtg.MetricSpeed ?? 0}
;
                    position.TrueHeading = stringSet.Vtg.TrueCourse;
                    position.MagneticHeading = stringSet.Vtg.MagneticCourse;
                }

                // if we had no RMC or GSV, this is the best.
                if (stringSet.Gsa.Count > 0)
                {
                    // Only the first GSA in the list is used for accuracy and fix type.
                    NmeaStringGsa gsa = stringSet.Gsa[0];
                    position.Accuracy.UpdateFromGsa(gsa);

                    position.FixType = stringSet.Gsa[0].FixType;
                    fixType = position.FixType;
                }

                // GBS, RRE and GST each refine the same accuracy object, in that order.
                if (stringSet.Gbs != null)
                {
                    position.Accuracy.UpdateFromGbs(stringSet.Gbs);
                }

                if (stringSet.Rre != null)
                {
                    position.Accuracy.UpdateFromRre(stringSet.Rre);
                }

                if (stringSet.Gst != null)
                {
                    position.Accuracy.UpdateFromGst(stringSet.Gst);
                }

                if (stringSet.Gsa.Count > 0 || stringSet.Gsv.Count > 0)
                {
 
                    // prefer this - but don't always send the accompanying GSA/GSV strings
                    var satInfo = new GnssSatelliteInfo(stringSet.Gsa, stringSet.Gsv);
                    // cap number received (only from GPGGA messages - GSA and GSV tend to over-report during tunnels)
                    if (position.SatellitesInFix < satInfo.SatellitesInFix.Count)
                    {
                        position.SatellitesInFix = satInfo.SatellitesInFix.Count;
                    }

                    SatelliteInfo = satInfo;
                }

                // FixQuality is separate from FixType
                fixQuality = null;
                // fixQuality stays null without a GGA, so RMC, GLL or GNS positions never change
                // FixQuality, even though a GNS position carries its own value.
                if (stringSet.Gga != null)
                {
                    fixQuality = stringSet.Gga.FixQuality;
                }

                // Example: if FixQuality is GPS and a new GGA reports DGPS, the change is raised.
                // A set with no GGA and the same FixType raises nothing.
                if (fixType != FixType || (fixQuality != FixQuality && fixQuality != null))
                    changedFixQuality = true;

                FixType = fixType;
                if (fixQuality != null) FixQuality = fixQuality.Value;
            }
            else // don't have position data
            {
                // Without a position, satellite data still updates SatelliteInfo, and the fix
                // state is left as it was.
                if (stringSet.Gsa.Count > 0 || stringSet.Gsv.Count > 0)
                {
                    var satInfo = new GnssSatelliteInfo(stringSet.Gsa, stringSet.Gsv);
                    SatelliteInfo = satInfo;
                }
            }

            if (changedFixQuality)
            {
                RaiseGnssFixQualityChanged(new GnssFixQualityChangedEventArgs(FixQuality, FixType));
            }

            return position;
        }

        /// <summary>
        /// Maps the GNS mode character to a FixQuality. Null, or any letter not listed, such as
        /// 'N', gives Invalid.
        /// </summary>
        protected static FixQuality GnsModeToFix(char? gnsGpsMode)
        {
            if (gnsGpsMode != null)
            {
                switch (gnsGpsMode.Value)
                {
                    case 'A': return FixQuality.GPS;
                    case 'D': return FixQuality.DGPS;
                    case 'R': return FixQuality.RTK;
                    case 'F': return FixQuality.RTKFloat;
                    case 'E': return FixQuality.DeadReckoning;
                    case 'M': return FixQuality.Manual;
                    case 'S': return FixQuality.Simulation;
                    case 'P': return FixQuality.PPS;
                }
            }

            return FixQuality.Invalid;
        }
        #endregion

        protected virtual void RaiseNmeaChecksumFailed(NmeaEventArgs args)
        {
            if (NmeaChecksumFailed != null)
                NmeaChecksumFailed(this, args);
        }

        /// <summary>
        /// Returns whether any handler received the failure, so callers can tell whether it went
        /// unobserved.
        /// </summary>
        protected virtual bool RaiseNmeaParseFailed(NmeaEventArgs args)
        {
            var handler = NmeaParseFailed;
            if (handler != null)
            {
                handler(this, args);
                return true;
            }

            return false;
        }


        protected virtual void RaiseNmeaReceived(NmeaEventArgs args)
        {
            if (NmeaReceived != null)
                NmeaReceived(this, args);
        }

        /// <summary>
        /// With no Error subscriber, the exception message is logged at debug level and false is
        /// returned. With a subscriber, nothing is logged here.
        /// </summary>
        public virtual bool RaiseError(GnssDeviceErrorEventArgs args)
        {
            EventHandler<GnssDeviceErrorEventArgs> handler = Error;
            if (handler != null)
            {
                handler(this, args);
                return true;
            }

            if (args.Exception != null)
                _logger.Debug(args.Exception.Message, args.Exception);

            return false;
        }

        /// <summary>
        /// Does nothing until Pause has created the event.
        /// </summary>
        protected void WaitIfPaused()
        {
            if (_pauseEvent != null)
                _pauseEvent.WaitOne();
        }

        /// <summary>
        /// Creates the event unsignalled on first use and otherwise resets it; the parser then
        /// blocks at its next byte.
        /// </summary>
        protected void Pause()
        {
            IsPaused = true;
            if (_pauseEvent == null)
                _pauseEvent = new ManualResetEvent(false);
            else
                _pauseEvent.Reset();
        }

        protected void UnPause()
        {
            // Signalling the event releases all threads waiting on it, and later waits pass
            // until Pause resets it. We want this even in events, we don't want to hold any in place.
            if (_pauseEvent != null)
                _pauseEvent.Set();

            IsPaused = false;
        }

        public bool IsPaused { get; private set; }

        protected virtual void RaiseNmeaStringSetReceived(NmeaEventArgs e)
        {
            NmeaStringSetReceived?.Invoke(this, e);
        }
    }
}
