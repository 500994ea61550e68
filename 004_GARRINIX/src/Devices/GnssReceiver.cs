/*
 * Provides the shared machinery for GNSS receiver drivers: it detects a receiver on an
 * IGnssDataProvider, sends commands and matches replies to them, and forwards NMEA output through
 * an INmeaProcessor. Detect subscribes to the provider, enables it if needed, lets the subclass
 * start probing, and waits on a reset event. Subclass code, the error-limit handler or a provider
 * being disabled can signal that event; the subclass then decides the outcome. Incoming data
 * passes through WhenDataReceived to the subclass preview hook, then to registered command
 * handlers in list order, and only data no handler claims reaches the NMEA processor. Each command
 * with a reply gets a handler tuple in CommandHandlers plus a background watchdog that fails it on
 * timeout. Handlers are removed lazily through a pending-removal list, so a handler can ask for
 * its own removal while the list is being iterated.
 */
namespace GARRINIX.Devices
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using SELVEREN.Common.Logging;
    using GARRINIX.Devices.Commands;
    using GARRINIX.Devices.Configurations;
    using GARRINIX.Nmea;
    using GARRINIX.Positioning;
    using GARRINIX.Properties;


    /// <summary>
    /// A base class for implementing <see cref="IGnssReceiver"/>.
    /// </summary>
    public abstract class GnssReceiver : IGnssReceiver
    {
        /// <summary>
        /// Handler tuples marked for removal by RemoveHandler. They leave CommandHandlers only when
        /// RemoveExpiredCommandHandlers runs, which HandleReplyData does before and after
        /// iterating, so a handler can remove itself from inside the loop that is calling it.
        /// </summary>
        private readonly List<Tuple<ReceiverCommand, EventHandler<ReceiverReplyArgs>, DeviceCommandResult>> _commandHandlersToRemove =
            new List<Tuple<ReceiverCommand, EventHandler<ReceiverReplyArgs>, DeviceCommandResult>>();

        private readonly ConfigurationContainer _configurations;
        /// <summary>
        /// Exists only while Detect runs: it is created at the start and disposed and nulled in
        /// Detect's finally block. Readers therefore copy it to a local and null-check it before
        /// use.
        /// </summary>
        private ManualResetEvent _detectDataEvent;
        /// <summary>
        /// Backing field for DataProvider; while it is null the getter falls back to the NMEA
        /// processor's provider.
        /// </summary>
        private IGnssDataProvider _dataProvider;

        /// <summary>
        /// Each tuple is the command, the reply handler that parses data for it, and the result
        /// that finishes with it. Order matters: HandleReplyData offers data from the front, so
        /// tuples added with insert at index 0 are tried before older ones. Code here locks on this
        /// list before touching it.
        /// </summary>
        protected readonly List<Tuple<ReceiverCommand, EventHandler<ReceiverReplyArgs>, DeviceCommandResult>> CommandHandlers =
            new List<Tuple<ReceiverCommand, EventHandler<ReceiverReplyArgs>, DeviceCommandResult>>();

        /// <summary>
        /// Create a new instance of the <see cref="GnssReceiver"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> where to log debug, info, warning, or errors</param>
        /// <param name="nmeaProcessor">The <see cref="INmeaProcessor"/> to use, or <c>null</c> to create a new instance for the receiver to use</param>
        protected GnssReceiver(ILogger logger, INmeaProcessor nmeaProcessor = null)
        {
            this.Logger = logger;
            // Defaults: a failed detection is reported as ErrorOut once at least four errors were
            // counted, and the first detection wait lasts 1250 ms, followed by a 625 ms grace wait
            // when data arrived (see Detect).
            this.MaxDetectionErrorCount = 4;
            this.DetectionTimeout = 1250;
            this._configurations = new ConfigurationContainer(logger);
            // When no processor is passed, an NmeaGnssDevice built with the same logger is used.
            this.NmeaProcessor = nmeaProcessor ?? new NmeaGnssDevice(logger);
            // These four processor events are re-raised with this receiver as sender, and
            // Dispose(true) detaches them again. Other NMEA events are forwarded by add/remove
            // accessors below and need no subscription here.
            this.NmeaProcessor.Error += this.OnNmeaProcessorError;
            this.NmeaProcessor.NmeaParseFailed += this.OnNmeaParseFailed;
            this.NmeaProcessor.GnssPositionReceived += this.OnNmeaProcessorPositionReceived;
            this.NmeaProcessor.NmeaReceived += this.OnNmeaDataReceived;
        }

        public INmeaProcessor NmeaProcessor { get; }

        /// <summary>
        /// Get the name of the receiver.
        /// </summary>
        public abstract string ReceiverName { get; }

        /// <summary>
        /// Called when detection has completed to determine if the receiver was detected.
        /// </summary>
        /// <returns><c>true</c> if the receiver was detected, otherwise <c>false</c></returns>
        protected abstract bool OnDetectionCompleted();

        /// <summary>
        /// Called when detection starts, after subscribing to and enabling the data provider.
        /// </summary>
        /// <param name="dataProvider">The <see cref="IGnssDataProvider"/> used for detection</param>
        protected abstract void OnDetectionStart(IGnssDataProvider dataProvider);

        /// <summary>
        /// Called when data is received, before it is handled as reply data.
        /// </summary>
        /// <param name="e">The received data</param>
        /// <returns><c>true</c> if the data was handled and should not be processed further</returns>
        protected abstract bool OnPreviewDataReceived(GnssDataReceivedEventArgs e);

        /// <summary>
        /// Get the version of the receiver, or "" if unknown or not supported.
        /// </summary>
        public virtual string ReceiverModel
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Get the total data that has been received during detection. Is reset to 0 when detection is completed.
        /// </summary>
        protected uint DetectionDataReceived { get; private set; }

        /// <summary>
        /// Get the total data received during detection. Is reset when the data provider is unsubscribed or disabled.
        /// </summary>
        protected uint TotalDetectionDataReceived { get; private set; }

        /// <summary>
        /// Get the error count during detection. Is reset when detection begins and when it is completed.
        /// </summary>
        protected int ErrorCount { get; private set; }

        /// <summary>
        /// Get or set the amount of time in milliseconds that detection should wait before timing out.
        /// </summary>
        public int DetectionTimeout { get; set; }

        /// <summary>
        /// Get a value indicating if detection is in progress.
        /// </summary>
        protected bool IsDetecting { get; private set; }

        /// <summary>
        /// Get or set the maximum number of errors that are allowed during detection.
        /// </summary>
        protected int MaxDetectionErrorCount { get; set; }

        /// <summary>
        /// Get a value indicating if the last detection attempt was successful. This is only valid after the
        /// first detection attempt is made (regardless of the outcome of that attempt).
        /// </summary>
        public bool DetectionSuccessful { get; protected set; }

        /// <summary>
        /// Get the amount of save commands that have been sent to the reciever.
        /// </summary>
        protected int SaveCommandsSent { get; private set; }

        /// <summary>
        /// The finalizer calls Dispose(false), so the processor and detection event are disposed on
        /// both paths; events and the data provider are released only on this path.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        public IGnssDataProvider DataProvider
        {
            // The receiver's own provider takes precedence; while none is set, the NMEA
            // processor's provider is reported instead. As a result, IsConnected and the send
            // paths can see a provider even when _dataProvider is null.
            get { return this._dataProvider ?? this.NmeaProcessor.DataProvider; }
            protected set
            {
                // Assigning the same reference is a no-op, so OnDataProviderChanged runs only on a
                // real change; setting null while the field is already null does not call it.
                if (this._dataProvider != value)
                {
                    var previous = this._dataProvider;
                    this._dataProvider = value;
                    OnDataProviderChanged(previous, value);
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; it receives the old and new backing-field values, either of which
        /// may be null.
        /// </summary>
        protected virtual void OnDataProviderChanged(IGnssDataProvider previous, IGnssDataProvider value)
        {
        }

        /// <summary>
        /// Get a value indicating if the configuration is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Goes through the DataProvider getter, so the fallback provider counts. A missing
                // or disabled provider on both the receiver and the processor reads as not
                // connected.
                return this.DataProvider != null && this.DataProvider.IsEnabled;
            }
        }

        /// <summary>
        /// Explicit implementation: only callers typed as IConfigurationManager reach the container
        /// directly.
        /// </summary>
        ConfigurationContainer IConfigurationManager.Container
        {
            get { return _configurations; }
        }
        
        /// <summary>
        /// Get the standard/primary configurations
        /// </summary>
        public ConfigurationGroup Configurations
        {
            get { return this._configurations.Configurations; }
        }

        public ConfigurationGroup GetConfigurationGroup(int key)
        {
            return this._configurations.GetConfigurationGroup(key);
        }

        public int TotalConfigurations
        {
            get { return this._configurations.TotalConfigurations; }
        }

        /// <summary>
        /// Get the <see cref="ILogger"/> for the receiver.
        /// </summary>
        public ILogger Logger { get; }

        /// <summary>
        /// Detect the receiver with the <see cref="IGnssDataProvider"/>. Detection wiill succeed if the receiver
        /// is returning NMEA data, and the NmeaProcessor is able to process that data.
        /// </summary>
        /// <param name="dataProvider">The <see cref="IGnssDataProvider"/> to use</param>
        /// <returns>The <see cref="DetectionResult"/>, indicating timeout, success, failed, no data, etc</returns>
        public virtual DetectionResult Detect(IGnssDataProvider dataProvider)
        {
            // A provider left from an earlier session is detached first so its handlers do not
            // feed this detection. A provider reported only through the NMEA processor fallback
            // also takes this path.
            if (this.DataProvider != null)
            {
                Logger.Warn("Data provider was not previously unsubscribed before detection");
                UnsubscribeDataProvider(this.DataProvider);
            }

            // Setting this before subscribing means GetTimeoutOffset and the break-state check in
            // WhenDataReceived use this provider throughout detection.
            this.DataProvider = dataProvider;

            // Remembers whether detection enabled the provider. A failed attempt then disables
            // only a provider it opened itself and leaves an already-open one open.
            bool openedByDetection = false;
            DetectionSuccessful = false;
            this.Logger.DebugFormatted("Detecting {0} receiver data", this.ReceiverName);
            if (this._detectDataEvent != null)
            {
                this._detectDataEvent.Dispose();
            }

            // A fresh unsignalled event replaces any left by an earlier call, which was disposed
            // just above.
            this._detectDataEvent = new ManualResetEvent(false);
            // IsDetecting switches WhenDataReceived to counting events and errors, and makes
            // GetTimeoutOffset pick its shorter detection offsets.
            this.IsDetecting = true;
            this.ErrorCount = 0;
            // Stays null unless the timeout branch sets it. The finally block assigns it whenever
            // it is still null, so it has a value by the time result.Value is read.
            DetectionResult? result = null;
            try
            {
                // Subscribing before Enable means data arriving as soon as the provider opens is
                // already counted.
                dataProvider.DataReceived += this.WhenDataReceived;
                dataProvider.Error += this.WhenErrorReceived;
                dataProvider.IsEnabledChanged += this.WhenDataProviderEnabledChanges;
                if (!dataProvider.IsEnabled)
                {
                    Logger.Info("Enabling data provider for detection");
                    dataProvider.Enable();
                    openedByDetection = true;
                }

                // After this call the wait can be ended by SignalDetectionResponseReceived, by
                // WhenErrorReceived after too many errors, or by the provider being disabled.
                OnDetectionStart(dataProvider);

                // The first wait lasts DetectionTimeout ms. If it is not signalled, data that did
                // arrive earns a second wait of half that time, but only while errors stay below
                // the limit. With the 1250 ms default: no data sets NoData after 1250 ms; some
                // data and one error sets Timeout after 1250 + 625 ms unless signalled meanwhile;
                // some data with four errors skips this block and leaves the result to the finally
                // block.
                if (!this._detectDataEvent.WaitOne(this.DetectionTimeout))
                {
                    if (this.DetectionDataReceived == 0 || (this.DetectionDataReceived > 0 && this.ErrorCount < this.MaxDetectionErrorCount &&
                        !this._detectDataEvent.WaitOne(this.DetectionTimeout / 2)))
                    {
                        // No data received in the current timeout
                        this.Logger.DebugFormatted("No receiver data detected on {0}", this.ReceiverName);
                        // Unsubscribing here stops further data from changing the counters before
                        // the subclass is asked for its verdict in the finally block.
                        UnsubscribeDataProvider(dataProvider);
                        OnDetectionTimeout();
                        if (this.DetectionDataReceived == 0)
                        {
                            result = DetectionResult.NoData;
                        }
                        else
                        {
                            result = DetectionResult.Timeout;
                        }
                    }
                }
            }
            finally
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                if (OnDetectionCompleted())
                {
                    this.DetectionSuccessful = true;
                    // The timeout branch and the error handler can both clear DataProvider through
                    // UnsubscribeDataProvider, so it and its handlers are set again for a successful result.
                    if (this._dataProvider != dataProvider)
                    {
                        dataProvider.DataReceived += this.WhenDataReceived;
                        dataProvider.Error += this.WhenErrorReceived;
                        dataProvider.IsEnabledChanged += this.WhenDataProviderEnabledChanges;
                    }

                    // Because the setter checks for a change, OnDataProviderChanged fires here
                    // only if an unsubscribe had cleared the field.
                    this.DataProvider = dataProvider;
                    // The subclass hook chooses the reported result. By default it enables the
                    // NMEA processor and returns Success, replacing any NoData or Timeout chosen
                    // in the timeout branch.
                    result = OnDetectionSuccessful();
                }
                else
                {
                    this.DetectionSuccessful = false;
                    UnsubscribeDataProvider(dataProvider);
                    OnDetectionFailed();
                    // A result from the timeout branch is kept unless the error limit was reached.
                    // Otherwise errors at or above the limit give ErrorOut, and anything else
                    // gives ReceiverReplyFailed, which becomes NoData when neither errors nor data
                    // were seen. Example: a rejected attempt with no errors and 3 data events
                    // gives ReceiverReplyFailed; one aborted after 5 errors gives ErrorOut.
                    if (result == null || this.ErrorCount >= this.MaxDetectionErrorCount)
                    {
                        result = this.ErrorCount >= this.MaxDetectionErrorCount ? DetectionResult.ErrorOut : DetectionResult.ReceiverReplyFailed;
                        if (ErrorCount == 0 && this.DetectionDataReceived == 0)
                        {
                            result = DetectionResult.NoData;
                        }
                    }

                    if (openedByDetection)
                    {
                        dataProvider.Disable();
                    }

                    // Clears the field, so DataProvider reverts to the NMEA processor fallback.
                    this.DataProvider = null;
                }

                // These resets run on every outcome. DetectionDataReceived returns to 0, but
                // TotalDetectionDataReceived is kept until the provider is unsubscribed or
                // disabled.
                this.IsDetecting = false;
                this._detectDataEvent.Dispose();
                this._detectDataEvent = null;
                this.ErrorCount = 0;
                this.DetectionDataReceived = 0;
            }

            return result.Value;
        }

        public DeviceCommandResult SendCommand(ReceiverCommand command, bool wait)
        {
            return InnerSendCommand(false, command, wait);
        }

        private DeviceCommandResult InnerSendCommand(bool isConfigurationCommand, ReceiverCommand command, bool wait)
        {
            // used to make the call to SendCommand(ReceiverCommand) not overrideable by subclasses. Needed by SendConfigurationCommand
            bool shared;
            // Records, before sending, whether an equal command already has an undisposed result.
            // Such a shared result is not disposed below even when it is complete.
            lock (this.CommandHandlers)
            {
                var existing = this.CommandHandlers.FirstOrDefault(h => h.Item1.Equals(command));
                shared = existing != null && !existing.Item3.Disposed;
            }

            var result = InnerSendCommand(isConfigurationCommand, command);
            if (wait)
            {
                // The wait is the command's timeout plus 500 ms plus GetTimeoutOffset. Example: a
                // 2 s command on a 9600-baud serial port outside detection waits up to 2000 + 500
                // + 10000 = 12500 ms. A timeout here is only logged; the watchdog in
                // SetupCommandHandler is what fails the result with a TimeoutException.
                if (!result.CommandWaitHandle.WaitOne((int)(command.Timeout.TotalMilliseconds + 500 + GetTimeoutOffset().TotalMilliseconds)))
                {
                    Logger.ErrorFormatted("Timeout waiting for {0}", command);
                }
                if (!result.CompletedSuccessfully)
                {
                    Logger.WarnFormatted("Command {0} failed. '{1}'", command, result.Exception);
                }

                // A finished result not shared with another caller is disposed before it is returned.
                if (!shared && result.IsComplete)
                {
                    result.Dispose();
                }
                // A command with no reply finishes at once, so a 5 ms pause holds the caller
                // briefly before it can send again.
                if (!command.HasReply)
                {
                    Task.Delay(5).Wait();
                }
            }

            // When wait is false, the result comes back still pending, and the caller waits on its
            // CommandWaitHandle.
            return result;
        }

        /// <summary>
        /// Send a command to the receiver.
        /// </summary>
        /// <param name="command">The <see cref="ReceiverCommand"/> to send.</param>
        /// <returns>The <see cref="DeviceCommandResult"/> containing the <see cref="ManualResetEvent"/> which will be signalled
        /// when the result is recieved with the command succeeds or fails.</returns>
        public virtual DeviceCommandResult SendCommand(ReceiverCommand command)
        {
            return InnerSendCommand(false, command);
        }

        private DeviceCommandResult InnerSendCommand(bool isConfigurationCommand, ReceiverCommand command)
        {
            DeviceCommandResult result;
            // A false return means an equal command already has an undisposed result. That result
            // is returned and nothing is sent, so repeated sends share one reply.
            if (!SetupCommandHandler(command, out result))
            {
                return result;
            }

            Logger.DebugFormatted("OUT: {0}", command);
            // ReSharper disable once CompareNonConstrainedGenericWithNull`

            if (this.DataProvider == null || !this.DataProvider.IsEnabled)
            {
                // With no enabled provider the command is never sent. Its result fails with an
                // IOException built from the SerialPortClosedError resource, and its handler is
                // queued for removal.
                result.Complete(new IOException(string.Format(Resources.SerialPortClosedError, command)), true);
                RemoveHandler(command);
            }
            else
            {
                // Counts every command that reaches OnSend, configuration or not; OnPreviewSave
                // resets it to 0.
                SaveCommandsSent++;
                command.OnSend(this, isConfigurationCommand);
            }

            // Commands without a reply get no handler or watchdog, so their result is completed
            // right after the send.
            if (!command.HasReply)
            {
                result.Complete(true);
            }

            return result;
        }

        /// <summary>
        /// Same path as SendCommand(command, wait), except that OnSend receives
        /// isConfigurationCommand as true.
        /// </summary>
        public DeviceCommandResult SendConfigurationCommand(ReceiverCommand command, bool wait)
        {
            return InnerSendCommand(true, command, wait);
        }

        public ReceiverUpdateRates EstimatedUpdateRate
        {
            get { return this.NmeaProcessor.EstimatedUpdateRate; }
        }

        /// <summary>
        /// Raised when a command received no reply within the timeout for it.
        /// </summary>
        public event EventHandler<ReceiverCommand> CommandTimeout;

        /// <summary>
        /// Two text forms are sent as bytes: a brace list of 0x-prefixed values separated by ", ",
        /// or a bracketed dash-separated hex list. Any other text, or a list that fails to parse,
        /// is sent as text. Nothing is sent when there is no enabled provider.
        /// </summary>
        public virtual void SendCommand(string command)
        {
            if (this.DataProvider != null && this.DataProvider.IsEnabled)
            {
                var potentialBinaryData = command.Trim();
                if (potentialBinaryData.StartsWith("{") && potentialBinaryData.EndsWith("}") && potentialBinaryData.Contains("0x"))
                {
                    // Example: "{0xB5, 0x62}" becomes "[B5-62]". Only the exact separator ", " is
                    // rewritten, so "{0xB5,0x62}" becomes "[B5,62]", which fails to parse below
                    // and is sent as text.
                    potentialBinaryData = "[" + potentialBinaryData
                        .TrimStart('{').TrimEnd('}')
                        .Trim()
                        .Replace("0x", string.Empty)
                        .Replace(", ", "-") + "]";
                }

                if (potentialBinaryData.StartsWith("[") && potentialBinaryData.EndsWith("]"))
                {
                    try
                    {
                        var binaryData = new List<byte>();
                        foreach (var value in potentialBinaryData.TrimStart('[').TrimEnd(']').Split('-'))
                        {
                            // Each dash-separated part is parsed as hex into one byte. An empty
                            // part, as in "[]", or a value above FF throws, and the command is
                            // then sent as text.
                            binaryData.Add(byte.Parse(value, System.Globalization.NumberStyles.HexNumber));
                        }

                        this.DataProvider.SendCommand(binaryData.ToArray());
                    }
                    catch (Exception e)
                    {
                        Logger.WarnFormatted("Failed to send {0} as binary data", command);
                        Logger.Warn(e.Message, e);
                        // The fallback sends the caller's original string, not the rewritten one.
                        this.DataProvider.SendCommand(command);
                    }
                }
                else
                {
                    this.DataProvider.SendCommand(command);
                }
            }
        }

        public virtual void Save(ISettingStore storage)
        {
            this._configurations.Save(storage);
        }

        public event EventHandler<int> BaudRateChanged;

        /// <summary>
        /// After this call, SaveCommandsSent counts only commands sent from this point on.
        /// </summary>
        public virtual void OnPreviewSave()
        {
            this.SaveCommandsSent = 0;
        }

        /// <summary>
        /// Raised when the NMEA processor has completed receiving a single sentence.
        /// </summary>
        public event EventHandler<GnssProcessedDataEventArgs> DataProcessed;

        public ReceiverConfiguration GetConfiguration(int key)
        {
            return this._configurations.GetConfiguration(key);
        }

        #region IGnssDevice

        /// <summary>
        /// Raised for NMEA processor errors and for data-provider errors that do not end detection.
        /// </summary>
        public event EventHandler<GnssDeviceErrorEventArgs> Error;

        /// <summary>
        /// These accessors hand subscriptions straight to the NMEA processor, which raises the
        /// event itself; no re-raise happens in this class.
        /// </summary>
        public event EventHandler<GnssFixQualityChangedEventArgs> GnssFixQualityChanged
        {
            add { this.NmeaProcessor.GnssFixQualityChanged += value; }
            remove { this.NmeaProcessor.GnssFixQualityChanged -= value; }
        }

        /// <summary>
        /// Re-raised from the processor's event with this receiver as sender.
        /// </summary>
        public event EventHandler<GnssPositionReceivedEventArgs> GnssPositionReceived;

        public event EventHandler<GnssPositionStatusChangedEventArgs> GnssPositionStatusChanged
        {
            add { this.NmeaProcessor.GnssPositionStatusChanged += value; }
            remove { this.NmeaProcessor.GnssPositionStatusChanged -= value; }
        }

        public event EventHandler<GnssSatelliteInfoReceivedEventArgs> GnssSatelliteInfoReceived
        {
            add { this.NmeaProcessor.GnssSatelliteInfoReceived += value; }
            remove { this.NmeaProcessor.GnssSatelliteInfoReceived -= value; }
        }

        #endregion
        #region INmeaGnssDevice

        public event EventHandler<NmeaGgaStringEventArgs> GgaReceived
        {
            add { this.NmeaProcessor.GgaReceived += value; }
            remove { this.NmeaProcessor.GgaReceived -= value; }
        }

        public event EventHandler<NmeaEventArgs> NmeaChecksumFailed
        {
            add { this.NmeaProcessor.NmeaChecksumFailed += value; }
            remove { this.NmeaProcessor.NmeaChecksumFailed -= value; }
        }

        /// <summary>
        /// Re-raised from the processor with this receiver as sender, unlike NmeaChecksumFailed,
        /// which is forwarded through accessors.
        /// </summary>
        public event EventHandler<NmeaEventArgs> NmeaParseFailed;

        public event EventHandler<BatteryInfoReceivedEventArgs> BatteryInfoReceived
        {
            add { this.NmeaProcessor.BatteryInfoReceived += value; }
            remove { this.NmeaProcessor.BatteryInfoReceived -= value; }
        }

        public event EventHandler<AtlasDiagnosticInfoRecievedEventArgs> AtlasDiagnosticInfoReceived;

        public event EventHandler<NmeaEventArgs> NmeaReceived
        {
            add { this.NmeaProcessor.NmeaReceived += value; }
            remove { this.NmeaProcessor.NmeaReceived -= value; }
        }


        public int? NmeaPrecision
        {
            get { return this.NmeaProcessor.NmeaPrecision; }
        }

        #endregion

        public FixQuality FixQuality
        {
            get { return this.NmeaProcessor.FixQuality; }
        }

        public FixType FixType
        {
            get { return this.NmeaProcessor.FixType; }
        }

        public GnssPosition Position
        {
            get { return this.NmeaProcessor.Position; }
        }

        public GnssPositionStatus Status
        {
            get { return this.NmeaProcessor.Status; }
        }

        public GnssSatelliteInfo SatelliteInfo
        {
            get { return this.NmeaProcessor.SatelliteInfo; }
        }

        public bool IsEnabled
        {
            get { return this.NmeaProcessor.IsEnabled; }
        }

        internal string DetectionHint { get; set; }

        /// <summary>
        /// Enabling and disabling act on the NMEA processor only; the data provider's own state is
        /// left alone.
        /// </summary>
        public virtual void Disable()
        {
            this.NmeaProcessor.Disable();
        }

        public Task DisableAsync()
        {
            return this.NmeaProcessor.DisableAsync();
        }

        public virtual void Enable()
        {
            this.NmeaProcessor.Enable();
        }

        public Task EnableAsync()
        {
            return this.NmeaProcessor.EnableAsync();
        }
        
        /// <summary>
        /// Each NMEA sentence from the processor becomes one DataProcessed event.
        /// </summary>
        private void OnNmeaDataReceived(object sender, NmeaEventArgs e)
        {
            RaiseDataProcessed(new GnssProcessedDataEventArgs(e));
        }
        
        private void OnNmeaProcessorPositionReceived(object sender, GnssPositionReceivedEventArgs e)
        {
            RaiseGnssPositionReceived(e);
        }
        
        private void OnNmeaParseFailed(object sender, NmeaEventArgs e)
        {
            RaiseNmeaParseFailed(e);
        }
        
        private void OnNmeaProcessorError(object sender, GnssDeviceErrorEventArgs e)
        {
            RaiseError(e);
        }

        /// <summary>
        /// Registers a handler for the command without sending it. The command's timer starts here,
        /// and the handler is appended, so it sees data only after every handler already in the
        /// list. If an equal command has an undisposed result, that result is returned instead.
        /// </summary>
        public DeviceCommandResult SetupCommandHandler(ReceiverCommand command)
        {
            command.StartTimer();
            DeviceCommandResult result;
            SetupCommandHandler(command, out result, false);
            return result;
        }

        /// <summary>
        /// Returns false with the existing result when an equal command still has an undisposed
        /// result. Otherwise it creates a new result and returns true. For a command with a reply
        /// it also registers a parsing handler, at the front when insert is true, and starts a
        /// watchdog task when Timeout is positive.
        /// </summary>
        protected internal bool SetupCommandHandler(ReceiverCommand command, out DeviceCommandResult result, bool insert = true)
        {
            Tuple<ReceiverCommand, EventHandler<ReceiverReplyArgs>, DeviceCommandResult> currentHandler;
            lock (this.CommandHandlers)
            {
                currentHandler = this.CommandHandlers.FirstOrDefault(h => h.Item1.Equals(command));
            }

            DeviceCommandResult commandResult;
            // A finished but undisposed result still counts as live, so an equal command gets that
            // finished result back until it is disposed.
            if (currentHandler != null && !currentHandler.Item3.Disposed)
            {
                Logger.WarnFormatted(
                    "Command handler for {0} already exists.  Using existing result",
                    command.CommandId);
                result = currentHandler.Item3;
                return false;
            }

            result = commandResult = new DeviceCommandResult(command.CommandId);
            if (!command.HasReply)
            {
                return true;
            }

            // Called from HandleReplyData, under the CommandHandlers lock, for each piece of data
            // offered to this command.
            EventHandler<ReceiverReplyArgs> handler = (sender, args) =>
            {
                if (args.Handled)
                {
                    Logger.Error("Command handler should not have been invoked, as it was handled previously.");
                    return;
                }

                // Handled stops the search for other handlers; Unhandled and PartiallyHandled let
                // later handlers see the data. Complete finishes the command and claims the data.
                // CompleteWithRemainder finishes it but leaves Handled false, so the rest reaches
                // the next handler or the NMEA processor.
                var parseResult = command.TryParse(args);
                string errorMessage;
                switch (parseResult)
                {
                    case ParseResult.Unhandled:
                    case ParseResult.PartiallyHandled:
                        args.Handled = false;
                        break;
                    case ParseResult.Handled:
                        args.Handled = true;
                        break;
                    case ParseResult.Complete:
                    case ParseResult.CompleteWithRemainder:
                        args.Handled = parseResult == ParseResult.Complete;
                        Logger.DebugFormatted("Completed {0} in {1} ms", command, command.Elapsed.TotalMilliseconds);
                        // RemoveHandler only queues the tuple; it leaves the list when
                        // HandleReplyData flushes the queue after its loop.
                        RemoveHandler(command);
                        commandResult.Complete();
                        OnCommandCompleted(command, args, commandResult);
                        break;
                    case ParseResult.Failed:
                        args.Handled = false;
                        errorMessage = string.Format("Command {0} failed parsing data [{1}]", command, args);
                        Logger.WarnFormatted(errorMessage);
                        RemoveHandler(command);
                        // Failure leaves the data unclaimed for other handlers and completes the
                        // result with an exception naming the command and the data.
                        commandResult.Complete(new ReceiverCommandFailedException(errorMessage, command));
                        OnCommandCompleted(command, args, commandResult);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // When the command left data unconsumed, the args are updated before the next
                // handler, or the NMEA processor, receives them.
                if (args.UnhandledData.Count > 0)
                {
                    args.UpdateToUnhandledData();
                    Logger.WarnFormatted("'{0}' unhandled data after being parsed by {1}", args, command);
                }
            };

            // AddHandler refuses a second handler while an equal command has an incomplete one and
            // only logs a warning; this method still returns true with the new result.
            AddHandler(command, handler, result, insert);
            if (command.HasReply && command.Timeout > TimeSpan.Zero)
            {
                Logger.DebugFormatted("Starting watchdog for {0}", command.CommandId);
                // The watchdog runs on a thread-pool task so the sender is not blocked. It waits
                // Timeout plus GetTimeoutOffset, then asks the command for extra time through
                // OnTimeout and waits again. Only when both waits expire is the command failed.
                Task.Run(() =>
                {
                    if (!commandResult.IsComplete)
                    {
                        TimeSpan addedTimeout = this.GetTimeoutOffset();
                        Logger.DebugFormatted(
                            "Waiting on command {0} with timeout {1} + {2} ms",
                            command.CommandId, command.Timeout, addedTimeout.TotalMilliseconds);
                        lock (commandResult)
                        {
                            // A result disposed before the watchdog reaches this point is left
                            // alone, and the task ends without waiting.
                            if (commandResult.Disposed)
                            {
                                Logger.DebugFormatted("Command {0} was already disposed when watchdog was starting",
                                    command.CommandId);
                                return;
                            }

                            if (!commandResult.CommandWaitHandle.WaitOne(command.Timeout + addedTimeout))
                            {
                                string exceptionMessage = string.Format(
                                                                        "Timeout after {0} ms on command key {1}",
                                                                        command.Timeout.TotalMilliseconds,
                                                                        command.CommandId);

                                Logger.Warn(exceptionMessage);
                                // An empty reply stands for the timeout. The same args go to
                                // OnTimeout and then through HandleReplyData, so the command and
                                // other handlers can act on the timeout.
                                var timeoutArgs = new ReceiverReplyArgs(new byte[] { }, TimeSpan.Zero, Logger);
                                var moreTimeout = command.OnTimeout(timeoutArgs);
                                if (!commandResult.CommandWaitHandle.WaitOne(moreTimeout))
                                {
                                    // Handle timeout data before timeout event so things like DSNP charging current
                                    // can be acquired before its invoked and others can take the bus
                                    HandleReplyData(timeoutArgs);
                                    // The order is: handler queued for removal, result failed with
                                    // a TimeoutException, and last the CommandTimeout event, which
                                    // is skipped for commands marked FailSilently.
                                    RemoveHandler(command);
                                    commandResult.Complete(new TimeoutException(exceptionMessage));
                                    if (!command.FailSilently)
                                    {
                                        RaiseCommandTimeout(command);
                                    }
                                }
                            }
                            else
                            {
                                Logger.DebugFormatted("Exiting watchdog for {0}", command.CommandId);
                            }
                        }
                    }
                    else
                    {
                        Logger.WarnFormatted("Command '{0}' completed before watchdog could be created",
                            command.CommandId);
                    }
                });
            }

            return true;
        }

        /// <summary>
        /// Returns extra time added to command timeouts, based on the serial baud rate and on
        /// whether detection is running; non-serial providers get none. Example: at 4800 baud
        /// during detection, 4 s until more than one data event has arrived and 12 s after, and 25
        /// s outside detection. Above 9600 baud the offset is zero.
        /// </summary>
        protected virtual TimeSpan GetTimeoutOffset()
        {
            var serialProvider = DataProvider as SerialPortGnssDataProvider;
            if (serialProvider != null)
            {
                // A rate of zero or less gets a fixed 500 ms.
                if (serialProvider.BaudRate <= 0)
                {
                    return TimeSpan.FromMilliseconds(500);
                }

                if (serialProvider.BaudRate <= 4800)
                {
                    // If the baud rate is low(er), it could take a while to receive all of the data
                    // this particular command expects, so add some time to the timeout
                    if (IsDetecting)
                    {
                        // TotalDetectionDataReceived counts data events since the last unsubscribe
                        // or disable, so more than one grants the longer offset.
                        if (TotalDetectionDataReceived > 1)
                        {
                            return TimeSpan.FromSeconds(12);
                        }
                        return TimeSpan.FromSeconds(4);
                    }
                    return TimeSpan.FromSeconds(25);
                }

                if (serialProvider.BaudRate <= 9600)
                {
                    // If the baud rate is low(er), it could take a while to receive all of the data
                    // this particular command expects, so add some time to the timeout
                    if (IsDetecting)
                    {
                        if (TotalDetectionDataReceived > 1)
                        {
                            return TimeSpan.FromSeconds(6);
                        }
                        return TimeSpan.FromSeconds(2.5);
                    }
                    return TimeSpan.FromSeconds(10);
                }
            }

            return TimeSpan.Zero;
        }
        
        protected virtual void RaiseCommandTimeout(ReceiverCommand command)
        {
            // The delegate is copied to a local before the null check, so a handler removed on
            // another thread between check and call cannot cause a null invocation.
            EventHandler<ReceiverCommand> handler = CommandTimeout;
            if (handler != null)
            {
                handler(this, command);
            }
        }

        public bool HasConfiguration(int key)
        {
            return this._configurations.HasConfiguration(key);
        }

        /// <summary>
        /// Unsubscribes from the data provider, nulls it if it is the current one, and resets the total detection data counter.
        /// </summary>
        /// <param name="dataProvider">The <see cref="IGnssDataProvider"/> to unsubscribe from.</param>
        protected void UnsubscribeDataProvider(IGnssDataProvider dataProvider)
        {
            if (dataProvider == null)
            {
                Logger.Warn("Data provider was null when attempting to unsubscribe");
                return;
            }

            dataProvider.DataReceived -= this.WhenDataReceived;
            dataProvider.Error -= this.WhenErrorReceived;
            dataProvider.IsEnabledChanged -= this.WhenDataProviderEnabledChanges;
            // The comparison goes through the DataProvider getter, so the processor's fallback
            // provider also matches. Setting null then only clears the backing field.
            if (this.DataProvider == dataProvider)
            {
                this.DataProvider = null;
            }
            // Reset on every call, even for a provider that was not the current one.
            TotalDetectionDataReceived = 0;
        }

        /// <summary>
        /// Only a change to disabled is acted on. Every pending result not yet disposed fails with
        /// an IOException, the list is cleared directly, and a running Detect is woken so it need
        /// not wait out its timeout. Entries still queued for removal are later reported as already
        /// removed.
        /// </summary>
        protected virtual void WhenDataProviderEnabledChanges(object sender, bool e)
        {
            if (!e)
            {
                lock (this.CommandHandlers)
                {
                    Logger.InfoFormatted("GNSS receiver data provider disabled with {0} pending commands",
                        this.CommandHandlers.Count);
                    foreach (var handler in this.CommandHandlers)
                    {
                        if (!handler.Item3.Disposed)
                        {
                            handler.Item3.Complete(new IOException("Data provider disabled"));
                        }
                    }
                    this.CommandHandlers.Clear();
                }

                var resetEvent = this._detectDataEvent;
                // ReSharper disable once UsePatternMatching
                if (resetEvent != null)
                {
                    resetEvent.Set();
                }

                TotalDetectionDataReceived = 0;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="GnssReceiver" /> class.
        /// </summary>
        ~GnssReceiver()
        {
            Dispose(false);
        }

        /// <summary>
        /// Called by the reply handler after a command completes or fails parsing, while the
        /// CommandHandlers lock is held. Watchdog timeouts do not call it.
        /// </summary>
        protected virtual void OnCommandCompleted(ReceiverCommand command, ReceiverReplyArgs args,
            DeviceCommandResult result)
        {
        }

        /// <summary>
        /// Runs under the lock. A tuple is added only when no equal command is listed or the listed
        /// one is complete. With insert it goes to index 0 and sees data first; otherwise it goes
        /// to the end.
        /// </summary>
        protected void AddHandler(ReceiverCommand command, EventHandler<ReceiverReplyArgs> handler,
            DeviceCommandResult result, bool insert = true)
        {
            lock (this.CommandHandlers)
            {
                var existingHandler = this.CommandHandlers.FirstOrDefault(h => h.Item1.Equals(command));
                if (existingHandler == null || existingHandler.Item3.IsComplete)
                {
                    var commandHandler = new Tuple<ReceiverCommand, EventHandler<ReceiverReplyArgs>, DeviceCommandResult>
                        (command, handler, result);
                    if (insert)
                    {
                        this.CommandHandlers.Insert(0, commandHandler);
                    }
                    else
                    {
                        this.CommandHandlers.Add(commandHandler);
                    }
                }
                else
                {
                    Logger.WarnFormatted("The command {0} already has an oustanding handler", command);
                }
            }
        }

        /// <summary>
        /// Queues the first tuple whose command equals the given one; actual removal happens in
        /// RemoveExpiredCommandHandlers. A command with no tuple is only logged.
        /// </summary>
        private void RemoveHandler(ReceiverCommand command)
        {
            lock (this.CommandHandlers)
            {
                var currentHandler = this.CommandHandlers.FirstOrDefault(h => h.Item1.Equals(command));
                if (currentHandler == null)
                {
                    Logger.WarnFormatted("Failed to remove command handler for {0} because it did not exist", command);
                    return;
                }
                // since this could currently be iterating over the handlers, just mark for 
                // removeral to occur later
                this._commandHandlersToRemove.Add(currentHandler);
            }
        }

        /// <summary>
        /// Queues the given tuple as is, with no lookup and without taking the CommandHandlers
        /// lock.
        /// </summary>
        protected void RemoveHandler(Tuple<ReceiverCommand, EventHandler<ReceiverReplyArgs>, DeviceCommandResult>
            handler)
        {
            this._commandHandlersToRemove.Add(handler);
        }

        /// <summary>
        /// Lets a subclass wait up to timeout ms for the detection event. Returns false when not
        /// detecting, when the event is gone, or when the wait expires.
        /// </summary>
        protected bool WaitDetectionResponse(int timeout = 100)
        {
            if (this.IsDetecting)
            {
                var resetEvent = this._detectDataEvent;
                // ReSharper disable once UsePatternMatching
                if (resetEvent != null)
                {
                    return resetEvent.WaitOne(timeout);
                }
                
            }

            return false;
        }

        /// <summary>
        /// Ends Detect's wait. The event is read into a local first, and Detect may dispose it at
        /// the same moment; the ObjectDisposedException that Set then throws is logged.
        /// </summary>
        protected void SignalDetectionResponseReceived()
        {
            var resetEvent = this._detectDataEvent;
            // ReSharper disable once UsePatternMatching
            if (resetEvent != null)
            {
                try
                {
                    resetEvent.Set();
                }
                catch (ObjectDisposedException e)
                {
                    Logger.Error(e.Message, e);
                }
            }
        }
        
        protected virtual void OnDetectionFailed()
        {
        }

        /// <summary>
        /// NMEA processing starts only at this point, so by default unclaimed data is not parsed as
        /// NMEA while detection runs.
        /// </summary>
        protected virtual DetectionResult OnDetectionSuccessful()
        {
            this.Logger.Debug("Receiver type (" + this.GetType().Name + ") detected successfully. Enabling NMEA processing");
            NmeaProcessor.Enable();
            return DetectionResult.Success;
        }

        protected virtual void OnDetectionTimeout()
        {
        }

        /// <summary>
        /// NmeaProcessor is disposed on both paths. On the disposing path its events are detached,
        /// and the provider is disabled if enabled, detached and cleared through the DataProvider
        /// setter. The detection event is disposed last on both paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            NmeaProcessor.Dispose();
            if (disposing)
            {
                NmeaProcessor.Error -= this.OnNmeaProcessorError;
                NmeaProcessor.NmeaParseFailed -= this.OnNmeaParseFailed;
                NmeaProcessor.GnssPositionReceived -= this.OnNmeaProcessorPositionReceived;
                NmeaProcessor.NmeaReceived -= this.OnNmeaDataReceived;
                if (DataProvider != null)
                {
                    if (DataProvider.IsEnabled)
                    {
                        DataProvider.Disable();
                    }
                    DataProvider.DataReceived -= this.WhenDataReceived;
                    DataProvider.Error -= this.WhenErrorReceived;
                    DataProvider = null;
                }
            }

            if (this._detectDataEvent != null)
            {
                this._detectDataEvent.Dispose();
                this._detectDataEvent = null;
            }
        }

        /// <summary>
        /// Every provider error is counted. While detecting, the first error beyond
        /// MaxDetectionErrorCount unsubscribes the provider and wakes Detect's wait; all other
        /// errors go to the Error event. With the default of 4, the fifth error during detection
        /// triggers this, and Detect then reports ErrorOut unless OnDetectionCompleted accepts the
        /// receiver.
        /// </summary>
        private void WhenErrorReceived(object sender, GnssDeviceErrorEventArgs e)
        {
            ErrorCount++;
            if (IsDetecting && ErrorCount > this.MaxDetectionErrorCount)
            {
                Logger.Warn("Exceeded maximum detection error count");
                UnsubscribeDataProvider(DataProvider);
                DetectionSuccessful = false;
                SignalDetectionResponseReceived();
            }
            else
            {
                RaiseError(e);
            }
        }

        /// <summary>
        /// During detection, each DataReceived event (not each byte) adds one to both counters. A
        /// serial port in break state, or one whose break state cannot be read, adds an error. The
        /// subclass preview hook sees the data first; only data it does not claim reaches the
        /// command handlers and the NMEA processor.
        /// </summary>
        internal void WhenDataReceived(object sender, GnssDataReceivedEventArgs e)
        {
            if (IsDetecting)
            {
                DetectionDataReceived++;
                TotalDetectionDataReceived++;
                var serialProvider = DataProvider as SerialPortGnssDataProvider;
                if (serialProvider != null)
                {
                    try
                    {
                        if (serialProvider.SerialPort.BreakState)
                        {
                            ErrorCount++;
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Warn(exception.Message, exception);
                        ErrorCount++;
                    }
                }
            }

            if (!OnPreviewDataReceived(e))
            {
                this.HandleReplyData(e);
            }
        }

        /// <summary>
        /// Command handlers get the data first; only data none of them claims goes to the NMEA
        /// processor, and only while it is enabled. Since the default OnDetectionSuccessful enables
        /// the processor only after detection, unclaimed data during detection is logged at debug
        /// level rather than as a warning.
        /// </summary>
        protected virtual void HandleReplyData(GnssDataReceivedEventArgs e)
        {
            if (this.IsDetecting)
            {
                Logger.DebugFormatted("Detecting receiver data '{0}'", e.AsciiData);
            }

            var rawData = new ReceiverReplyArgs(e.Data, e.ReceiveTimeElapsed, Logger);
            if (!HandleReplyData(rawData))
            {
                if (NmeaProcessor.IsEnabled)
                {
                    // New event args are built from rawData after the handlers have run, so any
                    // update they made to the args carries into what the processor parses.
                    NmeaProcessor.ProcessRawNmeaData(new GnssDataReceivedEventArgs(rawData.BinaryData, rawData.Elapsed));
                }
                else
                {
                    if (IsDetecting)
                    {
                        Logger.DebugFormatted("Receieved data '{0}' but the NMEA processor is not enabled", rawData);
                    }
                    else
                    {
                        Logger.WarnFormatted("Receieved data '{0}' but the NMEA processor is not enabled", rawData);
                    }
                }
            }
        }

        /// <summary>
        /// Queued removals are applied before the loop so stale handlers are not offered data. They
        /// are applied again afterwards to drop handlers that completed or failed during this pass.
        /// The loop stops at the first handler that sets Handled, so later handlers never see that
        /// data.
        /// </summary>
        private bool HandleReplyData(ReceiverReplyArgs args)
        {
            lock (this.CommandHandlers)
            {
                RemoveExpiredCommandHandlers();

                foreach (var handler in this.CommandHandlers)
                {
                    // A completed result still in the list is skipped and queued for removal. The
                    // queue is flushed only after the loop, so the enumeration is not disturbed.
                    if (handler.Item3.IsComplete)
                    {
                        Logger.WarnFormatted("{0} was completed and should have been removed previously", handler.Item1);
                        RemoveHandler(handler.Item1);
                        continue;
                    }

                    handler.Item2(this, args);
                    if (args.Handled)
                    {
                        break;
                    }
                }

                RemoveExpiredCommandHandlers();
            }
            return args.Handled;
        }

        /// <summary>
        /// To prevent removal while enumerating of the command handlers, mark them for removal then
        /// perform that removal at a later time when its safe.
        /// </summary>
        protected void RemoveExpiredCommandHandlers()
        {
            // Remove drops the first matching tuple. A tuple already gone, for example because the
            // list was cleared when the provider was disabled, only logs a warning.
            // HandleReplyData calls this while holding the CommandHandlers lock.
            foreach (var pendingRemoval in this._commandHandlersToRemove)
            {
                if (!this.CommandHandlers.Remove(pendingRemoval))
                {
                    Logger.WarnFormatted("Command handler {0} was removed previously", pendingRemoval.Item1);
                }
            }
            this._commandHandlersToRemove.Clear();
        }

        #region Raise methods
        
        protected virtual void RaiseBaudRateChanged(int rate)
        {
            EventHandler<int> currentHandler = BaudRateChanged;
            if (currentHandler != null)
            {
                currentHandler(this, rate);
            }
        }

        protected virtual void RaiseError(GnssDeviceErrorEventArgs e)
        {
            this.Error?.Invoke(this, e);
        }

        protected virtual void RaiseGnssPositionReceived(GnssPositionReceivedEventArgs e)
        {
            this.GnssPositionReceived?.Invoke(this, e);
        }

        protected virtual void RaiseNmeaParseFailed(NmeaEventArgs e)
        {
            this.NmeaParseFailed?.Invoke(this, e);
        }

        /// <summary>
        /// Wraps raw NMEA args and calls the virtual overload, so subclasses override only the
        /// GnssProcessedDataEventArgs version.
        /// </summary>
        protected void RaiseDataProcessed(NmeaEventArgs e)
        {
            RaiseDataProcessed(new GnssProcessedDataEventArgs(e));
        }

        protected virtual void RaiseDataProcessed(GnssProcessedDataEventArgs e)
        {
            this.DataProcessed?.Invoke(this, e);
        }

        #endregion
    }
}
