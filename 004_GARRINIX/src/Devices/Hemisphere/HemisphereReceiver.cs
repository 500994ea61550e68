/*
 * Drives a GNSS receiver over a line-based command protocol. Detection sends a JT query, then
 * registers configuration entries, starts a background JDIFF poll every two seconds and fetches
 * subscription details. The poll feeds ActiveCorrectionSource and RequestedCorrectionSource. Their
 * shared change event triggers the positioning-limit check through OnCorrectionSourceChange, and
 * repeated poll timeouts can disable the driver. Several receiver replies (SBAS mode, JSHOW
 * configuration, receiver info, subscription) are cached in fields and filled lazily on first
 * read. Failed NMEA parses are inspected for binary output so a binary handler can be registered,
 * and decoded binary position messages become position events.
 */
using SELVEREN.Common.Core.IO;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere.PELNERO;
using GARRINIX.Geometry;
using GARRINIX.Ntrip;
using GARRINIX.Nmea;
using GARRINIX.Positioning;
using GARRINIX.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace GARRINIX.Devices.Hemisphere
{
    /// <summary>
    /// Keeps cached receiver replies in fields and shares an NtripController with the current data
    /// provider; most public members either send a command and wait for its reply or raise an event
    /// for outside listeners.
    /// </summary>
    public class HemisphereReceiver : GnssReceiver, INtripDevice
    {
        /// <summary>
        /// Counts failed JT detection tries so OnDetectionStart retries only once; reset to zero
        /// after detection completes and when the data provider is disabled.
        /// </summary>
        private int _attempt;
        /// <summary>
        /// Set once a binary handler has been registered from a failed NMEA parse, so later
        /// failures skip the binary check; cleared when the data provider is disabled.
        /// </summary>
        private bool _binaryHandlerRegistered;

        /// <summary>
        /// Created in the constructor and never replaced; its two event handlers are detached in
        /// Dispose.
        /// </summary>
        private readonly NtripController _ntripController;

        /// <summary>
        /// Cached SBAS mode; null means unknown and makes the next SbasCorrectionMode read send
        /// JWAASPRN.
        /// </summary>
        private SBAS? _sbasCorrectionMode;

        /// <summary>
        /// Remembers that the last failed text ended with B or BI, so a following fragment starting
        /// with IN can still be recognised as binary output.
        /// </summary>
        private bool _possibleBinaryDataDetected;

        /// <summary>
        /// Source whose token stops StartCorrectionSourceLoop; Disable and Dispose cancel it, and
        /// OnDetectionCompleted replaces it only when it is already cancelled.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Token of the current source, copied by each poll loop when it starts.
        /// </summary>
        private CancellationToken _cancellationToken;

        /// <summary>
        /// Number of back-to-back JDIFF timeout or IO failures after which the poll raises
        /// DisconnectedForJDIFFTimeout and disables the driver; counted only while
        /// DisconnectOnJDIFFTimeout is true.
        /// </summary>
        private const int JDIFFTimeoutCountForDisconnect = 5;

        /// <summary>
        /// Last successful JSHOW reply; GetValidActiveConfiguration queries again when it is null
        /// or marked Expired.
        /// </summary>
        private JshowCommand _activeConfiguration;
        /// <summary>
        /// When false, the poll loop never counts timeouts and never disconnects.
        /// </summary>
        public bool DisconnectOnJDIFFTimeout { get; set; }
        /// <summary>
        /// Notifies of a disconnect after n number of failed JDIFF responses.
        /// </summary>
        public event EventHandler DisconnectedForJDIFFTimeout;

        /// <summary>
        /// Public delegate field raised after each successful JWAASPRN query or set, even when the
        /// mode read back is unchanged.
        /// </summary>
        public EventHandler SbasCorrectionModeChanged;

        /// <summary>
        /// Cached JK,SHOW reply, filled by RetrieveJkShowSubscriptionInfo and read lazily through
        /// ActiveSubscription.
        /// </summary>
        private JkShowCommand _activeSubscription;

        /// <summary>
        /// Replaced by the GeodeReceiverName resource when detection reports a known GPS engine.
        /// </summary>
        private string _receiverName = "Hemisphere";
        /// <summary>
        /// Checked on every pass; false makes the poll loop skip the JDIFF query but keep running.
        /// </summary>
        public bool PollCorrectionSource { get; set; } = true;
        private CorrectionSourceType _activeCorrectionSource;

        private CorrectionSourceType _requestedCorrectionSource;

        private ReceiverInfoCommand _receiverInfo;

        /// <summary>
        /// Makes the next RetrieveJkShowSubscriptionInfo discard the cached subscription and
        /// suppress the near-expiration notice; cleared only after a successful query.
        /// </summary>
        public bool ForceActiveSubscriptionRefresh;

        /// <summary>
        /// Re-entrancy flag: a call made while a retrieval is running returns at once, so
        /// ActiveSubscription can then return null.
        /// </summary>
        private bool _isRetrievingJkShowSubscriptionInfo;

        /// <summary>
        /// Filled from the MODEL config query on DF5r engines during detection and reported through
        /// ReceiverModel; otherwise this default text is kept.
        /// </summary>
        public string GeodeModel { get; set; } = "NotRetreived";

        private readonly object _activeConfigurationLock = new object();

        public HemisphereReceiver(ILogger logger, ISocketProvider socketProvider) : base(logger)
        {
            // The controller receives this receiver and the current provider; later provider
            // changes are forwarded to it through InvalidateNtripDataProvider.
            _ntripController = new NtripController(this, DataProvider, socketProvider, logger);
            _ntripController.Disconnected += OnNtripControllerDisconnected;
            _ntripController.StateChanged += OnNtripControllerStateChanged;

            TargetUpdateRate = ReceiverUpdateRates.One;
            DetectionTimeout = 1000;

            // Both the NMEA processor's provider change and OnDataProviderChanged push the current
            // provider to the NTRIP controller.
            NmeaProcessor.DataProviderChanged += OnNmeaProcessorOnDataProviderChanged;
            // A token source exists before the first detection, so OnDetectionCompleted only has
            // to renew it after a cancel.
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
            // Wires internal reactions: raising JascD1CommandActivationEvent runs
            // SendEnableAtlasCommands, and every CorrectionSourceChange runs
            // OnCorrectionSourceChange; Dispose removes both handlers.
            JascD1CommandActivationEvent += OnJascD1CommandActivationEvent;
            CorrectionSourceChange += OnCorrectionSourceChange;
        }

        /// <summary>
        /// Ignores state changes while no provider is enabled. On a DF5r engine, entering
        /// Connecting sends the JPhoenix RTKFIXMODE,SUREFIX command and waits for its reply; other
        /// states and engines send nothing.
        /// </summary>
        private void OnNtripControllerStateChanged(object sender, EventArgs e)
        {
            if (DataProvider == null || !DataProvider.IsEnabled)
                return;
            if (InfoCommand.GpsEngine == GpsEngine.DF5r && _ntripController.State == NtripState.Connecting)
            {
                JPhoenixCommand command = new JPhoenixCommand("RTKFIXMODE,SUREFIX");
                SendCommand(command, true);
            }
        }
        /// <summary>
        /// Raises OpenWebViewMessage and returns an already finished task, so the method fits where
        /// an async callback is expected.
        /// </summary>
        public Task OnOpenWebViewMessage(IGnssReceiver arg = null)
        {
            OpenWebViewMessage?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
        public event EventHandler OpenWebViewMessage;
        /// <summary>
        /// Handler wired in the constructor; whoever raised the event does not wait for the command
        /// sequence to finish.
        /// </summary>
        private async void OnJascD1CommandActivationEvent(object sender, EventArgs e)
        {
            await SendEnableAtlasCommands();
        }

        /// <summary>
        /// When the subscription reports the service active, sends four steps 100 ms apart: a
        /// JDIFFX include of the service sources, the automatic JFREQ check with one retry,
        /// JDIFF,LBAND,SAVE, and D1 output at rate One. Otherwise it only turns D1 output off.
        /// Reading ActiveSubscription can itself send JK,SHOW when nothing is cached.
        /// </summary>
        public async Task SendEnableAtlasCommands()
        {
            // JASC,D1 command requires a follow up JDIFF command to bring Atlas into full effect (once a subscription is already active, we think it might be the JFREQ command causing it)
            if (ActiveSubscription.IsAtlasSubscriptionActive)
            {
                JDiffXCommand command = new JDiffXCommand(JDiffXCommandTypes.INCLUDE, JDiffXCommand.AtlasSources);
                SendCommand((ReceiverCommand)command, true);

                await Task.Delay(100);
                SendAutoJFreqCommand(true);

                await Task.Delay(100);
                JDiffCommand command2 = new JDiffCommand(",LBAND,SAVE");
                SendCommand((ReceiverCommand)command2, true);

                await Task.Delay(100);
                SendEnableAtlasDiagnosticOutput();
            }
            else
            {
                SendDisableAtlasDiagnosticOutput();
            }
        }

        /// <summary>
        /// Queries JFREQ, and if AUTO is not reported sends JFREQ,0 with a five-second timeout and
        /// silent failure. With tryagain set, a failed query or a failed JFREQ,0 restarts the whole
        /// sequence once with tryagain false, so at most two rounds run.
        /// </summary>
        public void SendAutoJFreqCommand(bool tryagain = false)
        {
            JFreqCommand command0 = new JFreqCommand();
            var res = SendCommand(command0, true);

            if (!res.CompletedSuccessfully && tryagain)
            {
                // Bad value? Try it again with a new instance. The first attempt to communicate was not successful.
                SendAutoJFreqCommand(false);
                return;
            }

            if (!command0.AutoEnabled)
            {
                JFreqCommand command1 = new JFreqCommand(",0");
                command1.FailSilently = true;
                command1.Timeout = new TimeSpan(0, 0, 0, 5);
                if (SendCommand(command1, true).CompletedSuccessfully)
                {
                    Logger.Debug("JFREQ,0 command successfully completed, AUTO frequency now active");
                    return;
                }
                if (tryagain)
                {
                    SendAutoJFreqCommand(false);
                    return;
                }
            }
            else
            {
                Logger.Debug("JFREQ reports AUTO frequency currently activated");
            }
        }

        public void SendEnableAtlasDiagnosticOutput()
        {
            // JASC,D1,1.00
            JascCommand command = new JascCommand("D1", ReceiverUpdateRates.One);
            SendCommand(command, true);
        }

        /// <summary>
        /// Same JASC D1 command at rate Zero; SendEnableAtlasCommands uses it when no subscription
        /// is active.
        /// </summary>
        public void SendDisableAtlasDiagnosticOutput()
        {
            JascCommand command = new JascCommand("D1", ReceiverUpdateRates.Zero);
            SendCommand(command, true);
        }

        private void OnNmeaProcessorOnDataProviderChanged(object sender, EventArgs e)
        {
            InvalidateNtripDataProvider();
        }

        protected override void OnDataProviderChanged(IGnssDataProvider previous, IGnssDataProvider value)
        {
            base.OnDataProviderChanged(previous, value);
            InvalidateNtripDataProvider();
        }

        /// <summary>
        /// Hands the controller whatever DataProvider is current, which may be null.
        /// </summary>
        private void InvalidateNtripDataProvider()
        {
            _ntripController.UpdateDataProvider(DataProvider);
        }

        /// <summary>
        /// Expected disconnects are ignored; only unexpected ones log a warning, raise a device
        /// error and send a user notification tied to the NTRIP configuration action group.
        /// </summary>
        private void OnNtripControllerDisconnected(object sender, NtripStreamDisconnectedEventArgs ntripStreamDisconnectedEventArgs)
        {
            if (ntripStreamDisconnectedEventArgs.Unexpected)
            {
                Logger.Warn("Receiver lost NTRIP connection unexpectedly");
                RaiseError(new GnssDeviceErrorEventArgs(new Exception(Resources.LostNtripConnectionError), false));
                NotificationHelper.SendUser?.Invoke(this,
                    new NotificationArgs(Resources.LostNtripConnectionError, Resources.NTRIPConnection, Severity.Warning, UserNotificationActionGroup.NtripConfiguration));
            }
        }

        /// <summary>
        /// On disable, the binary detection state and the detection retry counter reset, so the
        /// next connection checks again for binary output and gets its one retry.
        /// </summary>
        protected override void WhenDataProviderEnabledChanges(object sender, bool e)
        {
            base.WhenDataProviderEnabledChanges(sender, e);
            if (!e)
            {
                _possibleBinaryDataDetected = false;
                _binaryHandlerRegistered = false;
                _attempt = 0;
            }
        }

        public override string ReceiverName => _receiverName;

        public Port PortToConfigure { get; set; }

        public Port? ConnectedPort { get; private set; }

        /// <summary>
        /// True when the connected port is still unknown, because no JSHOW reply has filled it, or
        /// when it equals PortToConfigure.
        /// </summary>
        public bool IsConfiguringConnectedPort => !ConnectedPort.HasValue || PortToConfigure == ConnectedPort.Value;

        /// <summary>
        /// Set to One in the constructor; only this class, derived classes or the same assembly can
        /// change it.
        /// </summary>
        public ReceiverUpdateRates TargetUpdateRate { get; protected internal set; }

        /// <summary>
        /// Reading sends JWAASPRN only when the cache is empty. On failure it returns SBAS.None
        /// without caching, so the next read asks again.
        /// </summary>
        public SBAS SbasCorrectionMode
        {
            get
            {
                if (!_sbasCorrectionMode.HasValue)
                {
                    var command = HemisphereCommands.JWaasPrn;
                    if (SendCommand(command, true).CompletedSuccessfully)
                    {
                        _sbasCorrectionMode = command.Mode;
                        SbasCorrectionModeChanged?.Invoke(this, EventArgs.Empty);
                    }
                }

                return _sbasCorrectionMode ?? SBAS.None;
            }
            set
            {
                // Skips the send only when the cached mode is known and equal to the new value; an
                // unknown cache always sends.
                if (!_sbasCorrectionMode.HasValue || _sbasCorrectionMode != value)
                {
                    var command = HemisphereCommands.JWaasPrn;
                    command.Mode = value;
                    if (SendCommand(command, true).CompletedSuccessfully)
                    {
                        // Caches the mode held by the command after the send, not the value passed
                        // in.
                        _sbasCorrectionMode = command.Mode;
                        SbasCorrectionModeChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The getter mirrors ActiveCorrectionSource. The setter sends JDIFF with the enum name and
        /// SAVE, so ATLAS gives ",ATLAS,SAVE". On success it stores the active source parsed from
        /// the reply, which raises CorrectionSourceChange if that source differs.
        /// </summary>
        public CorrectionSourceType DifferentialCorrectionMode
        {
            get => ActiveCorrectionSource;
            set
            {
                JDiffCommand command = new JDiffCommand(string.Format(",{0},SAVE", value));
                if (SendCommand(command, true).CompletedSuccessfully)
                {
                    ActiveCorrectionSource = command.ActiveCorrectionSource;
                }
            }
        }

        /// <summary>
        /// This event will be triggered after the correction source has changed. This will always trigger even if the changed was not as a result of user input
        /// </summary>
        public event EventHandler CorrectionSourceChange;

        /// <summary>
        /// Raises CorrectionSourceChange only on an actual change; the poll assigns this every two
        /// seconds, so an unchanged value raises nothing.
        /// </summary>
        public CorrectionSourceType ActiveCorrectionSource
        {
            get => _activeCorrectionSource;
            set
            {
                if (_activeCorrectionSource != value)
                {
                    _activeCorrectionSource = value;
                    CorrectionSourceChange?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Runs on every CorrectionSourceChange, including those raised by
        /// RequestedCorrectionSource. Only an active ATLAS source starts the limit check, whose
        /// task is not awaited here.
        /// </summary>
        private void OnCorrectionSourceChange(object sender, EventArgs e)
        {
            if (ActiveCorrectionSource == CorrectionSourceType.ATLAS)
            {
                EnsureProperAtlasLimitConfigured(ActiveSubscription);
            }
        }

        /// <summary>
        /// Raises CorrectionSourceChange only when the value changes to NTRIP_CONNECTING or NTRIP;
        /// changes to any other source are stored without an event.
        /// </summary>
        public CorrectionSourceType RequestedCorrectionSource
        {
            get => _requestedCorrectionSource;
            private set
            {
                if (_requestedCorrectionSource != value)
                {
                    _requestedCorrectionSource = value;
                    if (value == CorrectionSourceType.NTRIP_CONNECTING || value == CorrectionSourceType.NTRIP)
                    {
                        CorrectionSourceChange?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Polls JDIFF about every two seconds until the captured token is cancelled. Each pass
        /// reads the requested and active sources, adjusts the requested one from the NTRIP state,
        /// updates the match timestamp and then stores both properties. OnDetectionCompleted starts
        /// it without awaiting.
        /// </summary>
        private async Task StartCorrectionSourceLoop()
        {
            Logger.Debug("Starting JDIFF correction source polling");
            // A loop keeps the token it started with, so one left from before a disable still ends.
            var cancellationToken = _cancellationToken;
            var timer = Stopwatch.StartNew();
            var consecutiveTimeouts = 0;
            while (true)
            {
                if (PollCorrectionSource)
                {
                    // Silent failure keeps routine poll misses from reaching the user.
                    JDiffCommand createDiffCommand = HemisphereCommands.JDiffCommand;
                    createDiffCommand.FailSilently = true;

                    // skip this one if there's an important command waiting on a response
                    bool isWaitingNecessaryResponse;
                    // Locks the same list that RemoveHandlerIfMultipleExist locks. Any pending
                    // handler other than JBIN0 or JI counts as a command still awaiting its reply.
                    lock (CommandHandlers)
                    {
                        isWaitingNecessaryResponse = CommandHandlers.Where(
                            x => x.Item1.CommandId != "JBIN0" && x.Item1.CommandId != "JI").ToList().Count > 0;
                    }

                    if (isWaitingNecessaryResponse == true)
                    {
                        // A busy pass retries after 250 ms instead of the usual two seconds.
                        await Task.Delay(250, cancellationToken);
                        continue;
                    }

                    // The result is used below only for the disconnect count; the source values
                    // are read from whatever the command parsed.
                    var result = SendCommand(createDiffCommand, true);

                    var requested = createDiffCommand.RequestedCorrectionSource;
                    var actual = createDiffCommand.ActiveCorrectionSource;

                    // GPS UTC Date and Position grade of service reports no differential messages are processed when NTRIP 
                    // is enabled but the connection is not fully established. Check the NTRIP state and match it to the 
                    // requested source
                    if (_ntripController?.State == NtripState.Connecting ||
                        _ntripController?.State == NtripState.Disconnected)
                    {
                        requested = CorrectionSourceType.NTRIP_CONNECTING;
                    }
                    else if (_ntripController?.State == NtripState.CorrectionsApplied)
                    {
                        requested = CorrectionSourceType.NTRIP;
                    }
                    // Evaluated before the properties change, so it compares the new pair against
                    // the previous ActiveCorrectionSource and RequestedCorrectionSource.
                    EvaluateCorrectionSourceUpdate(actual, requested);

                    // Active is stored before requested, and each assignment can raise
                    // CorrectionSourceChange on its own.
                    ActiveCorrectionSource = actual;
                    RequestedCorrectionSource = requested;

                    if (DisconnectOnJDIFFTimeout)
                    {
                        // Only timeout and IO failures count; a success or any other failure
                        // resets the run to zero. Example: four timeouts followed by one success
                        // start the count again from zero.
                        if (!result.CompletedSuccessfully &&
                            (result.Exception is TimeoutException || result.Exception is IOException))
                        {
                            RemoveExpiredCommandHandlers();

                            consecutiveTimeouts++;
                            // once the timeout count is reached, we are definitely disconnected. Disable entire driver
                            if (consecutiveTimeouts == JDIFFTimeoutCountForDisconnect)
                            {
                                // Equality rather than >= fires this once per run of timeouts, and
                                // Disable also cancels the token, so the loop ends at its next
                                // delay.
                                DisconnectedForJDIFFTimeout?.Invoke(this, EventArgs.Empty);
                                Disable();
                                if (DataProvider != null)
                                {
                                    DataProvider.Disable();
                                    UnsubscribeDataProvider(DataProvider);
                                }
                            }
                        }
                        else
                        {
                            consecutiveTimeouts = 0;
                        }
                    }
                }
                else if (timer.ElapsedMilliseconds > 10000)
                {
                    Logger.Debug("Correction source polling has been disabled");
                    timer.Restart();
                }

                // The normal exit: a cancelled token interrupts the two-second delay, cancelling
                // the source again has no further effect, and the loop breaks.
                try
                {
                    await Task.Delay(2000, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    _cancellationTokenSource.Cancel();
                    break;
                }

            }
        }

        /// <summary>
        /// Tracks when the active and requested sources last matched. A match is recorded when
        /// NTRIP reports CorrectionsApplied, or when the previous pair differed and the new pair
        /// agrees on ATLAS or SBAS. A later mismatch outside CorrectionsApplied clears the record,
        /// warning the user first if the match is more than five minutes old. Example: a match is
        /// recorded at minute 0. At minute 6 JDIFF gives active SBAS and requested ATLAS, so a
        /// notice is sent and the record cleared. At minute 3 it would be cleared silently.
        /// </summary>
        private void EvaluateCorrectionSourceUpdate(CorrectionSourceType newActive, CorrectionSourceType newRequested)
        {
            if (LastCorrectionMatchTimeStamp == null)
            {
                // GPS UTC Date and Position grade of service reports no differential messages are 
                // processed when NTRIP is enabled but the connection is not fully established. 
                // Check the NTRIP state and match it to the requested source
                if (_ntripController.State == NtripState.CorrectionsApplied ||
                    (ActiveCorrectionSource != RequestedCorrectionSource &&
                     newActive == newRequested && (newActive == CorrectionSourceType.ATLAS ||
                                                   newActive == CorrectionSourceType.SBAS))
                )
                {
                    // at least the active = request now, so stop watching it
                    LastCorrectionMatchTimeStamp = DateTime.Now;
                }
            }

            if (LastCorrectionMatchTimeStamp != null && _ntripController.State != NtripState.CorrectionsApplied && newActive != newRequested)
            {
                if (LastCorrectionMatchTimeStamp?.AddMinutes(5) < DateTime.Now)
                {
                    // if they never matched and then changed on us, let the user know.
                    NotificationHelper.SendUser(this,
                        new NotificationArgs($"Previous correction source of {ActiveCorrectionSource} has changed to {newActive}",
                            "Corrections Source Changed", Severity.Warning, UserNotificationActionGroup.None));
                }

                LastCorrectionMatchTimeStamp = null;
            }
        }

        /// <summary>
        /// Adds the baud-rate entry only for PORTB and removes it for PORTA and PORTU; any other
        /// port value throws ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateConfigurations(Port portToUse)
        {
            switch (portToUse)
            {
                case Port.PORTA:
                    EnsureBaudRateConfigurationRemoved();
#pragma warning disable S3928 // Parameter names used into ArgumentException constructors should match an existing one 
                    break;
#pragma warning restore S3928 // Parameter names used into ArgumentException constructors should match an existing one 
                case Port.PORTB:
                    if (!HasConfiguration(HemisphereConfigurations.BaudRate))
                    {
                        this.Register(new BuadRateConfiguration());
                    }
                    break;
                case Port.PORTU:
                    EnsureBaudRateConfigurationRemoved();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(portToUse), portToUse, null);
            }
        }

        /// <summary>
        /// Checks before removing, so a call when the entry is absent does nothing.
        /// </summary>
        private void EnsureBaudRateConfigurationRemoved()
        {
            if (HasConfiguration(HemisphereConfigurations.BaudRate))
            {
                var configuration = GetConfiguration(HemisphereConfigurations.BaudRate);
                this.RemoveConfiguration(configuration);
            }
        }

        /// <summary>
        /// Registers the full entry set only on the first call, when no configurations exist; later
        /// calls only revisit the baud-rate entry. Engine-specific entries and the subscription
        /// group are added only for DF5r, and the battery entry only when the BAT config query
        /// succeeds.
        /// </summary>
        private void RegisterConfigurations()
        {
            bool isInitialRegistration = false;
            if (this.Configurations == null || TotalConfigurations == 0)
            {
                isInitialRegistration = true;
                this.RegisterGroup(HemisphereConfigurationGroups.Advanced, Resources.AdvancedConfigGroup);
                this.Register(new NmeaTalkerConfiguration());
                this.Register(new NmeaStringsConfiguration());
                this.Register(new NmeaPrecisionConfiguration(), HemisphereConfigurationGroups.Advanced);
                this.Register(new UpdateRateConfiguration());
                this.Register(new MaskAngleConfiguration(), HemisphereConfigurationGroups.Advanced);
                if (this.InfoCommand.GpsEngine == GpsEngine.DF5r)
                    this.Register(new CorrectionConfiguration(this), HemisphereConfigurationGroups.Advanced);
                this.Register(new SbasConfiguration(), HemisphereConfigurationGroups.Advanced);
                this.Register(new ModeConfiguration(), HemisphereConfigurationGroups.Advanced);


                if (this.InfoCommand.GpsEngine == GpsEngine.DF5r)
                {
                    // Group id 3 is shared by the three subscription entries registered below.
                    this.RegisterGroup(3, "Manage Subscriptions");
                    this.Register(new HemisphereSubscriptionConfiguration(), 3);
                    this.Register(new HemisphereSubscriptionApplyCodeConfiguration(), 3);
                    this.Register(new HemisphereFeatureUpgradeConfiguration(this), 3);
                }

                var battCmd = new Devices.Hemisphere.PELNERO.ConfigCommand("BAT");
                if (SendCommand(battCmd, true).CompletedSuccessfully)
                    this.Register(new BatteryReportConfiguration(), HemisphereConfigurationGroups.Advanced);
            }
            // A null cast result means the provider is not serial; that case is handled like a
            // wired link and may still get a baud-rate entry.
            var portADataProvider = DataProvider as SerialPortGnssDataProvider;
            // May send JSHOW when the cache is empty or expired. With false it still returns a
            // command object on failure, and the PORTU test reads that object.
            var activeConfig = GetValidActiveConfiguration(false);

            if (portADataProvider == null || !portADataProvider.IsBlueTooth)
            {
                if (!HasConfiguration(HemisphereConfigurations.BaudRate))
                {
                    // A connection whose JSHOW port name is PORTU gets no baud-rate entry.
                    if (activeConfig?.GetThisPortName() != "PORTU")
                    {
                        this.Register(new BuadRateConfiguration());
                    }
                }
            }
            else
            {
                this.Logger.Debug("Not registering baud rate because the connection is via bluetooth");
            }

            // The reset entry and the NTRIP controller's entries are added once, after the
            // baud-rate entry.
            if (isInitialRegistration)
            {
                this.Register(new ResetReceiverConfiguration(), HemisphereConfigurationGroups.Advanced);
                _ntripController.RegisterReceiverConfigurations(this);
            }
        }

        public event EventHandler<GenerateActivationRequestArgs> GenerateActivationRequestClicked;
        public void RaiseGenerateActivationRequestClicked(GenerateActivationRequestArgs e)
        {
            GenerateActivationRequestClicked?.Invoke(this, e);
        }

        /// <summary>
        /// Time of the last recorded source match, or null while no match is being tracked;
        /// maintained by EvaluateCorrectionSourceUpdate.
        /// </summary>
        public DateTime? LastCorrectionMatchTimeStamp { get; set; } = null;

        /// <summary>
        /// Any completed JI command becomes the cached receiver info, whichever caller sent it, and
        /// every result receives the command's raw response text.
        /// </summary>
        protected override void OnCommandCompleted(ReceiverCommand command, ReceiverReplyArgs args, DeviceCommandResult result)
        {
            base.OnCommandCompleted(command, args, result);

            if (command.CommandId == "JI")
            {
                _receiverInfo = (ReceiverInfoCommand)command;
            }
            result.Response = command.ResponseString;
        }

        /// <summary>
        /// With nothing cached it sends JK,SHOW synchronously. It returns null when that query
        /// fails or another retrieval is already running.
        /// </summary>
        public JkShowCommand ActiveSubscription
        {
            get {
                if (_activeSubscription == null)
                {
                    RetrieveJkShowSubscriptionInfo();
                }
                return _activeSubscription;
            }
        }

        /// <summary>
        /// Sends JI on first read; returns null if that query fails.
        /// </summary>
        public ReceiverInfoCommand ReceiverInfo
        {
            get {
                if (_receiverInfo == null)
                {
                    RetrieveReceiverInfo();
                }
                return _receiverInfo;
            }
        }

        /// <summary>
        /// Resends the cached command when present, so a later success refreshes it; a new command
        /// object is kept only on the first success.
        /// </summary>
        public void RetrieveReceiverInfo()
        {
            var receiverInfoCommand = _receiverInfo ?? HemisphereCommands.ReceiverInfo;
            if (SendCommand(receiverInfoCommand, true).CompletedSuccessfully)
            {
                if (_receiverInfo == null)
                    _receiverInfo = receiverInfoCommand;
            }
        }

        /// <summary>
        /// Any command sent through this overload, other than JWAASPRN, empties the SBAS cache, so
        /// the next SbasCorrectionMode read queries again.
        /// </summary>
        public override DeviceCommandResult SendCommand(ReceiverCommand command)
        {
            var result = base.SendCommand(command);
            if (_sbasCorrectionMode.HasValue && command.CommandId != "JWAASPRN")
                _sbasCorrectionMode = null;
            return result;
        }

        /// <summary>
        /// Sends the rate change, disables the driver and detaches the provider, then raises
        /// BaudRateChanged with the numeric rate after the short wait below.
        /// </summary>
        public void UpdateBaudRate(BaudRate newRate)
        {
            SendCommand(HemisphereCommands.JBaud.AtRate(newRate), true);
            Disable();
            if (DataProvider != null)
            {
                UnsubscribeDataProvider(DataProvider);
            }

            // for some reason it takes the receiver 100-200ms to start responding at 
            // the new baud rate and without it we'll select the old rate and trigger 
            // a number of false failures
            Task.Delay(200).Wait();
            RaiseBaudRateChanged((int)newRate);
        }

        /// <summary>
        /// On success, registers configurations and renews the token source if an earlier Disable
        /// cancelled it. It then starts the JDIFF poll and the delayed subscription read without
        /// awaiting either. The 150 ms sleeps space out the BDSOFFSET and MODEL commands. _attempt
        /// is reset whether or not detection succeeded.
        /// </summary>
        protected override bool OnDetectionCompleted()
        {
            if (DetectionSuccessful)
            {
                RegisterConfigurations();
                Logger.Debug("Hemisphere receiver detected.");
                // Without a fresh source, the cancelled token would stop the new loop at its first
                // delay.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                    _cancellationToken = _cancellationTokenSource.Token;
                }
                StartCorrectionSourceLoop().DoNotAwait();
                InitiateJkShowSubscriptionInfoRetrievalAfterDelay().DoNotAwait();
                Thread.Sleep(150);

                JNmeaCommand nmeaCommand = new JNmeaCommand(",BDSOFFSET,200")
                {
                    FailSilently = true // this doesn't exist for all receivers so let the caller know it failed silently so user isn't notified
                };

                // Sent through the single-argument overload, which also clears the cached SBAS
                // mode.
                SendCommand(nmeaCommand);

                if (InfoCommand?.GpsEngine == GpsEngine.DF5r)
                {
                    Thread.Sleep(150);
                    var modelCmd = new Devices.Hemisphere.PELNERO.ConfigCommand("MODEL");
                    if (SendCommand(modelCmd, true).CompletedSuccessfully)
                        GeodeModel = modelCmd.Value;
                }
            }

            _attempt = 0;
            return DetectionSuccessful;
        }

        /// <summary>
        /// Waits 500 ms, then runs the synchronous retrieval on the continuation.
        /// </summary>
        public async Task InitiateJkShowSubscriptionInfoRetrievalAfterDelay()
        {
            await Task.Delay(500);
            RetrieveJkShowSubscriptionInfo();
        }

        /// <summary>
        /// The flag guard makes overlapping calls return at once, and the finally block clears it
        /// even if the send throws. A forced refresh clears the cache first; otherwise the cached
        /// command is resent. Only a newly stored reply triggers the near-expiration notice
        /// (skipped when forced) and the limit check.
        /// </summary>
        public void RetrieveJkShowSubscriptionInfo()
        {
            if (_isRetrievingJkShowSubscriptionInfo)
                return;
            _isRetrievingJkShowSubscriptionInfo = true;
            Logger.Debug("RetrieveJkShowSubscriptionInfo: beginning retrieve");
            try
            {
                if (ForceActiveSubscriptionRefresh)
                    _activeSubscription = null;
                var subscriptionInformationCommand = _activeSubscription ?? HemisphereCommands.JkShowCommand("");
                if (SendCommand(subscriptionInformationCommand, true).CompletedSuccessfully)
                {
                    if (_activeSubscription == null)
                    {
                        Logger.Debug("RetrieveJkShowSubscriptionInfo: _activeSubscription was null, replacing with new value");
                        _activeSubscription = subscriptionInformationCommand;
                        if (!ForceActiveSubscriptionRefresh)
                        {
                            _activeSubscription.NotifyUserIfNearExpiration();
                        }
                        Logger.Debug("RetrieveJkShowSubscriptionInfo: Atlas is active");
                        // Started without awaiting; it runs up to its first delay and then
                        // continues on its own.
                        EnsureProperAtlasLimitConfigured(_activeSubscription);
                    }
                    ForceActiveSubscriptionRefresh = false;
                }
                else
                    Logger.Debug("RetrieveJkShowSubscriptionInfo: jk,show command failed");
            }
            finally
            {
                _isRetrievingJkShowSubscriptionInfo = false;
            }
        }
        /// <summary>
        /// Acts only when a subscription is active. It reads the current limit and picks the tier
        /// by flag in the order H10, H30, Basic. It sends HORI 0.150, 0.400 or 0.500 with SAVE only
        /// when IsUpdateNeeded reports a difference. H10 and H30 also need an expiration date in
        /// the future; Basic does not. Example: flags H30 and Basic with a past expiration fall
        /// through to Basic and give 0.500.
        /// </summary>
        public async Task EnsureProperAtlasLimitConfigured(JkShowCommand activeSubscription)
        {
            // jAtlasLimit activate sometimes fails immediately if it is sent too closely to the jkshow command, use delay to circumvent the problem
            if (activeSubscription.IsAtlasSubscriptionActive)
            {
                await Task.Delay(100);
                var atlasCmd = HemisphereCommands.JAtlasLimit("");
                atlasCmd.FailSilently = true;
                if (SendCommand(atlasCmd, true).CompletedSuccessfully)
                {
                    Logger.Debug($"EnsureProperAtlasLimitConfigured: checking if any change is needed - Option: {atlasCmd.Option}, Threshold: {atlasCmd.Threshold}");
                    JAtlasLimitCommand atlasUpdateCommand = null;
                    if (activeSubscription.AllActive.HasFlag(SubscriptionFeatures.AtlasH10) &&
                        activeSubscription.SubscriptionsExpirationDate > DateTime.Now)
                    {
                        Logger.Debug("EnsureProperAtlasLimitConfigured: Entered Atlas H10");
                        if (atlasCmd.IsUpdateNeeded("HORI", "0.150")) 
                        {
                            atlasUpdateCommand = new JAtlasLimitCommand(",HORI,0.150,SAVE");
                        }

                    }
                    else if (activeSubscription.AllActive.HasFlag(SubscriptionFeatures.AtlasH30) &&
                             activeSubscription.SubscriptionsExpirationDate > DateTime.Now)
                    {
                        Logger.Debug("EnsureProperAtlasLimitConfigured: Entered Atlas H30");
                        if (atlasCmd.IsUpdateNeeded("HORI", "0.400"))
                        {
                            atlasUpdateCommand = new JAtlasLimitCommand(",HORI,0.400,SAVE");
                        }
                    }
                    else if (activeSubscription.AllActive.HasFlag(SubscriptionFeatures.AtlasBasic))
                    {
                        Logger.Debug("EnsureProperAtlasLimitConfigured: Entered Atlas Basic");
                        if (atlasCmd.IsUpdateNeeded("HORI", "0.500"))
                        {
                            atlasUpdateCommand = new JAtlasLimitCommand(",HORI,0.500,SAVE");
                        }
                    }

                    // Null when no tier matched or the receiver already holds the value; nothing
                    // is sent then.
                    if (atlasUpdateCommand != null)
                    {
                        // Keeps the same 100 ms spacing between the query and the update.
                        await Task.Delay(100);
                        Logger.Debug($"EnsureProperAtlasLimitConfigured: Sending command {atlasUpdateCommand.AsciiCommand}");
                        var result = SendCommand(atlasUpdateCommand, true);
                        if (!result.CompletedSuccessfully)
                        {
                            Logger.Debug($"EnsureProperAtlasLimitConfigured: Command failed: {result.Exception?.Message}");
                        }
                    }
                }
                else
                {
                    Logger.Debug("EnsureProperAtlasLimitConfigured: Get Atlas Limit failed");
                }
            }
        }

        /// <summary>
        /// Sends JT with a four-second timeout. Success marks detection, switches the name when the
        /// engine is known, stores the reply as InfoCommand and signals the waiter. A first failure
        /// retries once by calling itself, which stops there because _attempt is then 1. The retry
        /// is skipped when a serial link has received no data and the timeout offset is positive.
        /// </summary>
        protected override void OnDetectionStart(IGnssDataProvider dataProvider)
        {
            var command = HemisphereCommands.JtCommand;
            command.Timeout = TimeSpan.FromMilliseconds(4000);
            if (SendCommand(command, true).CompletedSuccessfully)
            {
                DetectionSuccessful = true;
                if (command.GpsEngine != GpsEngine.Unknown )
                {
                    _receiverName = Resources.GeodeReceiverName;
                }
                Logger.InfoFormatted("Detected hemisphere receiver: {0}:{1}", command.GpsEngine, command.GpsMode);
                InfoCommand = command;
                SignalDetectionResponseReceived();
            }
            else
            {
                if (_attempt == 0)
                {
                    _attempt++;

                    if (dataProvider is SerialPortGnssDataProvider && TotalDetectionDataReceived == 0 && GetTimeoutOffset() > TimeSpan.Zero)
                    {
                        Logger.Warn("No data was received on the serial port so a 2nd attempt will be skipped to speed up detection");
                    }
                    else
                    {
                        Logger.Warn("First attempt failed in detecting hemisphere data");
                        OnDetectionStart(dataProvider);
                    }
                }
            }
        }

        /// <summary>
        /// Null until detection succeeds; its GpsEngine decides the DF5r-only behaviour.
        /// </summary>
        public JtCommand InfoCommand { get; set; }

        protected override bool OnPreviewDataReceived(GnssDataReceivedEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Marks the cached JSHOW reply stale without sending anything; the next
        /// GetValidActiveConfiguration call queries again.
        /// </summary>
        public void ExpireActiveConfiguration()
        {
            if (_activeConfiguration != null)
            {
                _activeConfiguration.Expired = true;
            }
        }

        /// <summary>
        /// Returns the cached JSHOW reply while it is fresh. Otherwise it sends JSHOW; success
        /// caches the reply and fills ConnectedPort only the first time. On failure it returns null
        /// when asked to, or else the unanswered command object, which is not cached.
        /// </summary>
        public JshowCommand GetValidActiveConfiguration(bool returnNullIfFailed = false)
        {
            if (_activeConfiguration == null || _activeConfiguration.Expired)
            {
                JshowCommand c = HemisphereCommands.Jshow;
                var result = SendCommand(c, true);
                if (c.Response != null && result.CompletedSuccessfully)
                {
                    _activeConfiguration = c;
                    if (ConnectedPort == null)
                        ConnectedPort = _activeConfiguration.ConnectedPort;
                }
                else
                {
                    Logger.Warn("Failed to invalidate JSHOW command to refresh configurations");
                    if (returnNullIfFailed)
                    {
                        return null;
                    }
                }

                return c;
            }

            return _activeConfiguration;
        }

        /// <summary>
        /// Turns on the output a configuration of the given type needs on the port being
        /// configured. For Asc this is GGA at 1 Hz; other types send nothing. The cached
        /// configuration is expired, and read again when refresh is set.
        /// </summary>
        public void SetValidConfiguration(JshowCommand.JshowType type, bool wait, bool refresh)
        {
            if (type == JshowCommand.JshowType.Asc)
            {
                SendConfigurationCommand(new JascCommand(HemisphereNmeaSentences.Gga), wait);
            }

            ExpireActiveConfiguration();
            if (refresh)
            {
                GetValidActiveConfiguration(false);
            }
        }

        /// <summary>
        /// Under the handler lock, counts pending JBinCommand handlers and finds the one for this
        /// command. With two or more, that handler's result is completed and the handler removed,
        /// and true is returned; with one or none nothing changes. If several exist but none
        /// matches, an error is logged and false returned.
        /// </summary>
        internal bool RemoveHandlerIfMultipleExist(JBinCommand jBinCommand)
        {
            int count = 0;
            Tuple<ReceiverCommand, EventHandler<ReceiverReplyArgs>, DeviceCommandResult> handler = null;
            lock (CommandHandlers)
            {
                foreach (var x in CommandHandlers)
                {
                    if (x.Item1 is JBinCommand)
                    {
                        count++;
                    }

                    if (x.Item1 == jBinCommand)
                    {
                        handler = x;
                    }
                }
                if (count > 1)
                {
                    if (handler != null)
                    {
                        handler.Item3.Complete(true);
                        RemoveHandler(handler);
                        return true;
                    }
                    else
                    {
                        Logger.ErrorFormatted("Multiple binary handlers ({0}) exist but failed to find one matching {1}", count, jBinCommand);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Until a binary handler exists, checks each failed parse for binary output. The text
        /// comes from the first NMEA string, or from the raw bytes decoded as UTF-8 when that
        /// string is missing or lacks BIN. On detection a JBinCommand handler at rate Zero is
        /// registered and fed the text, and the base event is not raised. Otherwise the fragment
        /// flag is updated and the base handler runs.
        /// </summary>
        protected override void RaiseNmeaParseFailed(NmeaEventArgs args)
        {
            if (!_binaryHandlerRegistered)
            {
                if (args.RawData != null || (args.NmeaStrings != null && args.NmeaStrings.Count > 0))
                {

                    string data = null;
                    if (args.NmeaStrings != null)
                    {
                        // sometimes the string is broken up depending on timing
                        data = args.NmeaStrings.FirstOrDefault();
                    }

                    if (data == null || !data.Contains("BIN"))
                    {
                        if (args.RawData == null)
                        {
                            base.RaiseNmeaParseFailed(args);
                            return; //can't do anything else with this data...
                        }
                        data = Encoding.UTF8.GetString(args.RawData, 0, args.RawData.Length);
                    }

                    if (data.Contains("BIN") || (_possibleBinaryDataDetected && data.StartsWith("IN")))
                    {

                        Logger.InfoFormatted($"Detected binary data, adding binary data handler");
                        _binaryHandlerRegistered = true;
                        // The command is sent and then handed the detected text directly through
                        // TryParse.
                        JBinCommand command = new JBinCommand(HemisphereBinaryMessages.Handler, ReceiverUpdateRates.Zero);
                        SendCommand(command);
                        // TrimEnd with an empty array trims trailing white space, then one CRLF is
                        // appended, so the parser sees a single line ending.
                        command.TryParse(new ReceiverReplyArgs(data.TrimEnd(new char[] { }) + "\r\n", TimeSpan.Zero, Logger));
                        return;
                    }

                    // This flag is needed because some times the BIN data comes into Handle Failed NMEA as "IN" after the "B" is extracted and sent...
                    // this flag helps us reconstruct the data on the next failed...

                    if (data.EndsWith("B") || data.EndsWith("BI"))
                    {
                        // Example: a failure ending in "$B" sets the flag, and a following failure
                        // that starts with "IN" is treated as binary.
                        _possibleBinaryDataDetected = true;
                    }
                    else
                    {
                        _possibleBinaryDataDetected = false;
                    }
                }
            }
            base.RaiseNmeaParseFailed(args);
        }

        /// <summary>
        /// Sends JSave after the base save only when SaveCommandsSent is positive and logs whether
        /// it succeeded; with zero it only logs.
        /// </summary>
        public override void Save(ISettingStore storage)
        {
            base.Save(storage);
            if (SaveCommandsSent > 0)
            {
                var saveCommand = HemisphereCommands.JSave;
                var result = SendCommand(saveCommand, true);
                Logger.InfoFormatted("Saved complete on Hemisphere Receiver with result:{0}", result.CompletedSuccessfully);

            }
            else
            {
                Logger.Info("Save called on hemisphere but no commands were sent so JSave command will not be sent.");
            }
        }

        /// <summary>
        /// After base disposal, disconnects a live NTRIP link, cancels the poll token and detaches
        /// every handler the constructor attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (NtripController != null)
            {
                if (NtripController.Connected)
                {
                    NtripController.Disconnect();
                }
                
            }

            _cancellationTokenSource.Cancel();
            _ntripController.Disconnected -= OnNtripControllerDisconnected;
            _ntripController.StateChanged -= OnNtripControllerStateChanged;
            NmeaProcessor.DataProviderChanged -= OnNmeaProcessorOnDataProviderChanged;
            JascD1CommandActivationEvent -= OnJascD1CommandActivationEvent;
            CorrectionSourceChange -= OnCorrectionSourceChange;
        }

        /// <summary>
        /// The NTRIP link is dropped before the base disable runs.
        /// </summary>
        public override void Disable()
        {
            if (_ntripController.Connected)
            {
                _ntripController.Disconnect();
            }

            // This stops the polling loop. A new token source is created when detection next completes.
            _cancellationTokenSource?.Cancel();
            base.Disable();
        }

        /// <summary>
        /// A NoFix message produces a text line with the raw mode as two hex digits (0 gives
        /// "BIN1-NO FIX 00") and stops there. Any other mode updates the current Position object,
        /// or a new one when none exists.
        /// </summary>
        public void HandleBinaryPositionData(Binary1Message msg, TimeSpan elapsed, byte[] messageData)
        {
            var newMode = ConvertToNavMode(msg);
            if (newMode == HemisphereNavMode.NoFix)
            {
                RaiseDataProcessed(new GnssProcessedDataEventArgs(string.Format("BIN1-NO FIX {0:X2}\r\n", msg.NavMode), messageData));
                return;
            }
            var position = Position ?? new GnssPosition();
            position.Latitude = msg.Latitude;
            position.Longitude = msg.Longitude;
            position.SatellitesInFix = msg.NumberOfSatellites;
            position.SeaLevelAltitude = msg.Height;
            // The heading is 90 minus the angle of the velocity line, wrapped into 0 to 360.
            // Example: an angle of 135 gives -45, which becomes 315.
            var line = new CartesianLine(new Point2D(0, 0), new Point2D(msg.VelocityEast, msg.VelocityNorth));
            var angleInDegrees = 90 - line.AngleInDegrees;
            if (angleInDegrees < 0)
            {
                angleInDegrees = 360 + angleInDegrees;
            }

            if (angleInDegrees > 360)
            {
                angleInDegrees = angleInDegrees - 360;
            }

            position.TrueHeading = angleInDegrees;
            // The receive time is moved back by the elapsed time passed in.
            position.ReceiveTime = DateTime.UtcNow.Subtract(elapsed);
            // Manual mode matches no case, so a reused position keeps its previous fix type and
            // quality.
            switch (newMode)
            {
                case HemisphereNavMode.Fix2DNoDiff:
                    position.FixType = FixType.TwoDimensional;
                    position.FixQuality = FixQuality.GPS;
                    break;
                case HemisphereNavMode.Fix3DNoDiff:
                    position.FixType = FixType.ThreeDimensional;
                    position.FixQuality = FixQuality.GPS;
                    break;
                case HemisphereNavMode.Fix2DDiff:
                    position.FixType = FixType.TwoDimensional;
                    position.FixQuality = FixQuality.DGPS;
                    break;
                case HemisphereNavMode.Fix3DDiff:
                    position.FixType = FixType.ThreeDimensional;
                    position.FixQuality = FixQuality.DGPS;
                    break;
                case HemisphereNavMode.RtkFloat:
                    position.FixQuality = FixQuality.RTKFloat;
                    position.FixType = FixType.ThreeDimensional;
                    break;
                case HemisphereNavMode.RtkFixed:
                    position.FixType = FixType.ThreeDimensional;
                    position.FixQuality = FixQuality.RTK;
                    break;
            }
            // Reports latitude and longitude to seven decimals before raising the position event.
            RaiseDataProcessed(new GnssProcessedDataEventArgs(string.Format("BIN1-{0:N7}, {1:N7}\r\n", position.Latitude, position.Longitude), messageData));
            RaiseGnssPositionReceived(new GnssPositionReceivedEventArgs(position));
        }

        /// <summary>
        /// Values above 255 give NoFix. If IsBitSet(7) reports true the mode is Manual; otherwise 1
        /// to 6 map to the fix kinds and every other value gives NoFix. Example: 4 gives Fix3DDiff,
        /// which HandleBinaryPositionData turns into a 3D DGPS fix.
        /// </summary>
        private static HemisphereNavMode ConvertToNavMode(Binary1Message msg)
        {
            if (msg.NavMode > byte.MaxValue)
            {
                return HemisphereNavMode.NoFix;
            }

            var navMode = Convert.ToByte(msg.NavMode);
            if (navMode.IsBitSet(7))
            {
                return HemisphereNavMode.Manual;
            }

            switch (navMode)
            {
                default:
                    return HemisphereNavMode.NoFix;
                case 1:
                    return HemisphereNavMode.Fix2DNoDiff;
                case 2:
                    return HemisphereNavMode.Fix3DNoDiff;
                case 3:
                    return HemisphereNavMode.Fix2DDiff;
                case 4:
                    return HemisphereNavMode.Fix3DDiff;
                case 5:
                    return HemisphereNavMode.RtkFloat;
                case 6:
                    return HemisphereNavMode.RtkFixed;
            }
        }

        /// <summary>
        /// Reports a binary message that is not decoded here as text: BIN, the header ID, a dash
        /// and the bytes in hex without separators. Example: ID 99 with bytes 0A and FF gives
        /// "BIN99-0AFF" followed by CRLF.
        /// </summary>
        public void OnUnhandledBinaryDataReceived(BinaryMessageHeader header, byte[] data)
        {
            RaiseDataProcessed(new GnssProcessedDataEventArgs(string.Format("BIN{0}-{1}\r\n", header.ID, BitConverter.ToString(data).Replace("-", string.Empty)), data));
        }

        public event EventHandler JascD1CommandActivationEvent;

        /// <summary>
        /// Raising this runs SendEnableAtlasCommands through the handler wired in the constructor,
        /// plus any outside listeners.
        /// </summary>
        public void SendJascD1CommandActivationEvent()
        {
            JascD1CommandActivationEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler TogglePointCaptureVisibilityEvent;
        public void TogglePointCaptureVisibility()
        {
            TogglePointCaptureVisibilityEvent?.Invoke(this, EventArgs.Empty);
        }

        public NtripController NtripController => _ntripController;

        public CaptureDataStream CaptureDataStream { get; set; }

        public int GeodeSerialNumber { get; set; }

        public override string ReceiverModel => GeodeModel;

        /// <summary>
        /// Gives extra timeout only to serial providers. A connected NTRIP link gives 10 s, and an
        /// unknown baud rate (0 or less) gives 500 ms. At 4800 or less: 4 s while detecting, 12 s
        /// once the detection data count exceeds 1, and 25 s otherwise. At 9600 or less the same
        /// three cases give 2.5 s, 6 s and 10 s. Faster links and non-serial providers get zero.
        /// Example: 9600 baud while detecting with a count of 3 gives 6 s.
        /// </summary>
        protected override TimeSpan GetTimeoutOffset()
        {
            var serialDataProvider = DataProvider as SerialPortGnssDataProvider;
            if (serialDataProvider != null)
            {
                if (NtripController != null && NtripController.Connected)
                {
                    return TimeSpan.FromSeconds(10);
                }

                if (serialDataProvider.BaudRate <= 0)
                {
                    return TimeSpan.FromMilliseconds(500);
                }

                if (serialDataProvider.BaudRate <= 4800)
                {
                    if (IsDetecting)
                    {
                        if (TotalDetectionDataReceived > 1)
                        {
                            return TimeSpan.FromSeconds(12);
                        }
                        return TimeSpan.FromSeconds(4);
                    }
                    return TimeSpan.FromSeconds(25);
                }
                if (serialDataProvider.BaudRate <= 9600)
                {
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
    }
}
