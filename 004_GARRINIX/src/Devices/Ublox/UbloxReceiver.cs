/*
 * Detects a u-blox receiver and registers its configuration set. OnDetectionStart polls the port
 * configuration and treats a reply, completion or acknowledgement as success, recording the port
 * id. Otherwise it calls itself again for a limited number of retries. OnDetectionCompleted
 * registers the configurations once detection succeeds. ConfigureUbloxCommand instances are kept
 * in a lock-guarded cache: the Retrieve methods return a cached poll of the requested type or send
 * a new one, and sending any ConfigureUbloxCommand replaces the whole cache with that command.
 * Save issues SaveConfigCommand when commands were sent or the cache is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Commands;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    public class UbloxReceiver : GnssReceiver
    {
        /// <summary>
        /// Looked up by command type and guarded by locking the list itself.
        /// </summary>
        private readonly List<ConfigureUbloxCommand> _commandCache = new List<ConfigureUbloxCommand>();
        /// <summary>
        /// Only ever incremented, so the retry budget is shared by every detection run on this
        /// instance.
        /// </summary>
        private int _attempt;

        public UbloxReceiver(ILogger logger) : base(logger, null)
        {
        }

        public override string ReceiverName
        {
            get { return Resources.InternalGNSS; }
        }


        protected override bool OnDetectionCompleted()
        {
            if(DetectionSuccessful)
            {
                RegisterConfigurations();
            }

            return DetectionSuccessful;
        }
        
        private void RegisterConfigurations()
        {
            // Registration happens only while nothing is registered, so a repeated successful
            // detection adds no duplicates. Environment and update-rate configurations are
            // registered without a group index.
            if (Configurations == null || TotalConfigurations == 0)
            {
                this.RegisterGroup(0, Resources.NMEALoggingConfigGroup);
                this.RegisterGroup(1, Resources.AdvancedConfigGroup);
                this.Register(new EnvironmentConfiguration());

                this.Register(new NmeaMessageConfiguration(), 0);
                this.Register(new NmeaTalkerConfiguration(), 0);

                this.Register(new UpdateRateConfiguration());
                this.Register(new ElevationMaskAngleConfiguration(), 1);
                this.Register(new SbasConfiguration(), 1);
                this.Register(new SbasUsageConfiguration(), 1);
                this.Register(new StaticHoldThresholdConfiguration(), 1);
                this.Register(new ConstellationConfiguration(), 1);
                this.Register(new ResetReceiverConfiguration(), 1);
            }
        }

        public byte? ActivePortId { get; internal set; }
        protected override void OnDetectionStart(IGnssDataProvider dataProvider)
        {
            // With maxAttempts 0, the check `_attempt <= maxAttempts` still allows one retry, for
            // two polls in all. A hint containing "ublox" or "com5" raises this to two retries,
            // three polls in all. The Contains checks are case-sensitive.
            int maxAttempts = 0;
            if (DetectionHint != null)
            {
                if (DetectionHint.Contains("ublox") || DetectionHint.Contains("com5"))
                {
                    Logger.InfoFormatted("Detecting u-blox with detection hint: {0}.  Allowing for additional attempts", DetectionHint);
                    maxAttempts = 1;
                }
            }
            var cmd = new PollPortConfigCommand { Timeout = TimeSpan.FromMilliseconds(600) };
            DeviceCommandResult commandResult = SendCommand(cmd);
            // The command-result wait runs only if the 400 ms reply wait times out, so detection
            // waits at most about 650 ms here.
            if (!cmd.CommandReplyDataResult.CommandWaitHandle.WaitOne(400) && !commandResult.CommandWaitHandle.WaitOne(250))
            {
                Logger.DebugFormatted("Timeout detecting a u-blox response for command {0}", cmd);
            }
            cmd.CommandReplyDataResult.Dispose();
            if (cmd.CommandReplyDataResult.CompletedSuccessfully || commandResult.CompletedSuccessfully || (cmd.Acknowledged.HasValue && cmd.Acknowledged.Value))
            {
                ActivePortId = cmd.PortID;
                DetectionSuccessful = true;
                Logger.InfoFormatted("Detected ublox receiver");
                SignalDetectionResponseReceived();
                return;
            }
            if (_attempt <= maxAttempts)
            {
                _attempt++;
                var serialPortGnssDataProvider = dataProvider as SerialPortGnssDataProvider;
                if (serialPortGnssDataProvider != null)
                {
                     // COM5 and COM6 always get their retry. On other serial ports, a retry is
                     // skipped when no data arrived and the timeout offset is positive. Providers
                     // that are not serial ports skip this check.
                     if (serialPortGnssDataProvider.PortName == "COM5" ||  serialPortGnssDataProvider.PortName == "COM6")
                    {
                        Logger.InfoFormatted("Attempting detection for u-blox receiver again on {0}", serialPortGnssDataProvider.PortName);
                    }
                    else if (TotalDetectionDataReceived == 0 && GetTimeoutOffset() > TimeSpan.Zero)
                    {
                        Logger.Warn("No data was received on the serial port so a 2nd attempt will be skipped to speed up detection");
                        return;
                    }
                }

                // Before retrying, the previous result gets up to one more second and is then
                // disposed under its own lock. This happens only while fewer than four errors have
                // been counted.
                if (!commandResult.Disposed && ErrorCount < 4)
                {
                    commandResult.CommandWaitHandle.WaitOne(1000);
                    lock (commandResult)
                    {
                        commandResult.Dispose();
                    }

                }
                Logger.Warn("First attempt failed in detecting UBLOX data");
                // The recursion depth is bounded by maxAttempts + 1, because _attempt is
                // incremented before each retry.
                OnDetectionStart(dataProvider);
            }
        }

        protected override bool OnPreviewDataReceived(GnssDataReceivedEventArgs e)
        {
            return false;
        }

        public PollSbasCommand RetrieveSbasConfigurations()
        {
            return GetOrSendCachedCommand<PollSbasCommand>();
        }
        
        /// <summary>
        /// The cache is searched and filled under the lock, but the send happens after the lock is
        /// released. A caller arriving in between therefore gets the same instance, possibly before
        /// its reply has arrived.
        /// </summary>
        private T GetOrSendCachedCommand<T>() where T: ConfigureUbloxCommand, new()
        {
            var sendCommand = false;
            T cmd;
            lock (_commandCache)
            {
                cmd = _commandCache.OfType<T>().FirstOrDefault();
                if (cmd == null)
                {
                    cmd = new T();
                    sendCommand = true;
                    _commandCache.Add(cmd);
                }
            }

            if (sendCommand)
            {
                SendCommand(cmd, true);
            }

            return cmd;
        }

        public PollNavigationEngineSettingsCommand RetrieveEngineSettings()
        {
            return GetOrSendCachedCommand<PollNavigationEngineSettingsCommand>();
        }

        public override DeviceCommandResult SendCommand(ReceiverCommand command)
        {
            // Any ConfigureUbloxCommand clears the cache and becomes its only entry, including the
            // poll commands created by GetOrSendCachedCommand. Polls made before it are therefore
            // sent again on the next Retrieve call.
            if (command is ConfigureUbloxCommand)
            {
                lock (_commandCache)
                {
                    _commandCache.Clear();
                    _commandCache.Add((ConfigureUbloxCommand)command);
                }
            }
            return base.SendCommand(command);
        }

        public override void Save(ISettingStore storage)
        {
            base.Save(storage);
            // Because sending leaves the cache non-empty, a single earlier poll is enough to
            // trigger SaveConfigCommand here.
            if (SaveCommandsSent > 0 || _commandCache.Count > 0)
            {
                var command = new SaveConfigCommand();
                DeviceCommandResult result = SendCommand(command, true);
                Logger.InfoFormatted("Saved complete on U-Blox Receiver with result: {0} after {1}", result.CompletedSuccessfully, result.CompletionTime);
            }
            else
            {
                Logger.Warn("Save called on U-Blox but no configurations appear to have been changed.");
            }
        }

        public PollGnssSystemConfigurationCommand RetrieveGnssConstellations()
        {
            return GetOrSendCachedCommand<PollGnssSystemConfigurationCommand>();
        }
    }
}
