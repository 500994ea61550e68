/*
 * Offers a reset action with soft, hard and cancel buttons, and restores a fixed set of receiver
 * defaults after either reset. Both reset handlers send JRESET, run ConfigureDefaults, then raise
 * OnResetCompleted. ConfigureDefaults works in a set order: it expires and rereads the cached
 * JSHOW state, then sets up constellation messages, baud rates, per-port NMEA logs, SBAS,
 * differential sources, age, precision, engine-specific and battery settings, talker signals, and
 * mode and mask, and finishes with JSAVE. Save and Refresh do nothing, because this configuration
 * holds no value of its own.
 */
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GARRINIX.Devices.Hemisphere
{
    public class ResetReceiverConfiguration : ReceiverConfiguration
    {
        public ResetReceiverConfiguration() : base(HemisphereConfigurations.ResetReceiver)
        {
            DisplayName = Resources.ReceiverReset;
            Description = Resources.FactoryResetDescription;
            // Button order maps soft reset, hard reset and cancel to their handlers. The hard
            // reset button uses the receiver reset label.
            Parameters.Add(new ButtonConfigurationParameter(this, Resources.ResetReceiver,
                ButtonConfigurationParameter.New(OnSoftReset, Resources.SoftReset),
                ButtonConfigurationParameter.New(OnHardReset, Resources.ReceiverReset),
                ButtonConfigurationParameter.New(OnCancel, Resources.Cancel))
            {
                ConfirmMessageCaption = Resources.ReceiverReset,
                ConfirmMessageText = Resources.FactoryResetWarning
            });
        }

        /// <summary>
        /// Raised after a soft or hard reset once the defaults have been restored and saved.
        /// </summary>
        public event EventHandler OnResetCompleted;

        /// <summary>
        /// Sends nothing, so the user can back out of the reset.
        /// </summary>
        private async Task OnCancel(IGnssReceiver receiver)
        {
        }

        /// <summary>
        /// The active configuration is read before the BOOT reset, because its port name is needed
        /// afterwards to decide whether to reconnect.
        /// </summary>
        private async Task OnHardReset(IGnssReceiver receiver)
        {
            HemisphereReceiver hemisphere = receiver as HemisphereReceiver;
            var config = hemisphere?.GetValidActiveConfiguration(false);

            receiver.SendCommand(HemisphereCommands.JReset.AsHardReset(), true);

            // When the link is on PORTU and the receiver is no longer connected or enabled after
            // the boot, it is disabled, given 50 ms, then re-enabled along with its data provider
            // before the defaults are sent.
            if (config?.GetThisPortName() == "PORTU")
            {
                if (!hemisphere.IsConnected || !hemisphere.IsEnabled)
                {
                    hemisphere.Disable();
                    await Task.Delay(50);
                    hemisphere.DataProvider.Enable();
                    hemisphere.Enable();
                }
            }

            await ConfigureDefaults((HemisphereReceiver)receiver);
            OnResetCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sends the default ALL form of JRESET, then restores defaults in the same way as the hard
        /// reset.
        /// </summary>
        private async Task OnSoftReset(IGnssReceiver receiver)
        {
            receiver.SendCommand(HemisphereCommands.JReset, true);
            await ConfigureDefaults((HemisphereReceiver)receiver);
            OnResetCompleted?.Invoke(this, EventArgs.Empty);
        }

        public override void Save(IGnssReceiver receiver)
        {
        }

        public override void Refresh(IGnssReceiver receiver)
        {
        }

        /// <summary>
        /// JAGE is sent only when the JSHOW reply is missing or reports a different age, which
        /// avoids a redundant command. The value 2700 seconds equals 45 minutes.
        /// </summary>
        static void SetDefaultJAge(HemisphereReceiver receiver, JshowCommand jshowCommand)
        {
            // Set JAge to 2700 (45 Minutes)
            var defaultJAge = 2700;

            if (jshowCommand?.Response == null || jshowCommand.Response.GetAge() != defaultJAge)
            {
                receiver.SendCommand(new ReceiverCommand("JAGE", $"$JAGE,{defaultJAge}", "$>\r\n"), true);
            }
            else
            {
                receiver.Logger.Debug($"JAGE is already default of {defaultJAge}");
            }
        }

        /// <summary>
        /// Sets the RTK fix mode through JPHOENIX. ConfigureDefaults calls this only for the DF5r
        /// engine.
        /// </summary>
        private static void SetJphoenix(HemisphereReceiver receiver)
        {
            JPhoenixCommand command = new JPhoenixCommand("RTKFIXMODE,SUREFIX");

            receiver.SendCommand(command, true);
        }

        /// <summary>
        /// The recommended modes are Mixed and NullNmea, plus L1Only for the GNS3S model. These are
        /// passed to EnvironmentConfiguration along with the modes currently enabled according to
        /// JSHOW, the current mask and the value 10.
        /// </summary>
        private static void SetDefaultJModeAndJMask(HemisphereReceiver receiver, JshowCommand jshowCommand)
        {
            List<JMode> recommendedModes = new List<JMode> { JMode.Mixed, JMode.NullNmea };
            if (receiver.GeodeModel == "GNS3S")
            {
                recommendedModes.Add(JMode.L1Only);
            }

            var currentEnabledModes = jshowCommand.GetEnabledModes(receiver);

            int? mask = jshowCommand.Response?.GetMask();

            EnvironmentConfiguration.UpdateEnvironment(currentEnabledModes, recommendedModes, mask, 10, receiver);
        }

        private static void SetDefaultJNmeaPrecision(HemisphereReceiver receiver)
        {
            NmeaPrecisionCommand command = new NmeaPrecisionCommand(8);
            receiver.SendCommand(command, true);
        }

        /// <summary>
        /// The cached configuration is expired at the start, again before it is reread midway, and
        /// once more before JSAVE, so each later read follows the commands sent before it.
        /// </summary>
        public static async Task ConfigureDefaults(HemisphereReceiver receiver)
        {
            receiver.ExpireActiveConfiguration();
            receiver.Logger.Info("Setting receiver to defaults");
            receiver.LastCorrectionMatchTimeStamp = null;

            // Constellation messages are set up when no subscription is known or the subscription
            // includes multi-constellation. A GSV command is sent for each of the four prefixes on
            // every port, so 4 times the number of Port values in all.
            if (receiver.ActiveSubscription == null || receiver.ActiveSubscription.GetFeatureSubscriptions().HasFlag(SubscriptionFeatures.MultiConstellation))
            {
                var cmd = new JNmeaGgaGlonassCommand(true);
                receiver.SendCommand(cmd, true);

                foreach (var prefix in new[] { "GL", "GB", "GA", "GQ" })
                {
                    foreach (Port port in PortEnumExtensions.PortList)
                    {
                        var gsvCommand = new JascCommand(prefix, "GSV");
                        gsvCommand.ForPort(port);
                        receiver.SendCommand(gsvCommand, true);
                    }
                }
            }

            var config = receiver.GetValidActiveConfiguration(false);

            // Baud rates are compared against the JSHOW reply read just above. If that reply is
            // null, nothing changes.
            ConfigureDefaultBaudrate(receiver, config);

            // Each listed log is enabled on every port. D1 is sent only for the DF5r engine, at
            // rate One. Every other log is sent in its default form and also with the GN talker,
            // except GSV, whose GN form is skipped here.
            foreach (HemisphereNmeaSentences log in new List<HemisphereNmeaSentences>
            {
                HemisphereNmeaSentences.D1,
                HemisphereNmeaSentences.Gga,
                HemisphereNmeaSentences.Gsa,
                HemisphereNmeaSentences.Gsv,
                HemisphereNmeaSentences.Rmc,
                HemisphereNmeaSentences.Rre,
                HemisphereNmeaSentences.Vtg,
                HemisphereNmeaSentences.Gst,
                HemisphereNmeaSentences.Gns
            })
            {
                foreach (Port port in PortEnumExtensions.PortList)
                {
                    if (log == HemisphereNmeaSentences.D1)
                    {
                        if (receiver.InfoCommand.GpsEngine == GpsEngine.DF5r)
                        {
                            var d1Command = new JascD1Command(ReceiverUpdateRates.One);
                            d1Command.ForPort(port);
                            receiver.SendCommand(d1Command, true);
                        }
                    }
                    else
                    {
                        if (log != HemisphereNmeaSentences.Gsv)
                        {
                            var gnCommand = new JascCommand("GN", log.ToString().ToUpperInvariant());
                            gnCommand.ForPort(port);
                            receiver.SendCommand(gnCommand, true);
                        }

                        var jascCommand = new JascCommand(log);
                        jascCommand.ForPort(port);
                        receiver.SendCommand(jascCommand, true);
                    }
                }
            }

            // Any SBAS mode other than None is set back to Auto, while None stays None.
            SBAS sbasCorrectionMode = receiver.SbasCorrectionMode;
            if (sbasCorrectionMode != SBAS.None)
            {
                receiver.SbasCorrectionMode = SBAS.Auto;
            }

            JDiffXCommand jDiffX = new JDiffXCommand(JDiffXCommandTypes.INCLUDE, CorrectionSourceType.ALL)
            {
                FailSilently = true
            };
            receiver.SendCommand(jDiffX, true);

            // The age check uses the JSHOW reply read before the logs were changed.
            SetDefaultJAge(receiver, config);

            SetDefaultJNmeaPrecision(receiver);

            // DF5r receivers also get the JPHOENIX fix mode, and the GNS3M model additionally
            // awaits the Atlas limit setup against the active subscription.
            if (receiver.InfoCommand.GpsEngine == GpsEngine.DF5r)
            {
                SetJphoenix(receiver);

                if (receiver.GeodeModel == "GNS3M")
                {
                    await receiver.EnsureProperAtlasLimitConfigured(receiver.ActiveSubscription);
                }
            }

            // The configuration is expired and read again, so the talker settings below follow the
            // state after all the commands above.
            receiver.ExpireActiveConfiguration();
            receiver.GetValidActiveConfiguration(false);

            // Set the battery reports to 10 seconds.
            receiver.SendCommand(new GARRINIX.Devices.Hemisphere.PELNERO.ConfigCommand("BAT",
                BatteryReportRateExtensions.AsHzString(BatteryReportRate.TenSecond)), true);

            // This cast assumes the NmeaTalker configuration is a NmeaTalkerConfiguration. It is
            // refreshed from the receiver before its signal settings are applied.
            NmeaTalkerConfiguration talkerConfiguration = (NmeaTalkerConfiguration)receiver.GetConfiguration(HemisphereConfigurations.NmeaTalker);
            talkerConfiguration.Refresh(receiver);
            talkerConfiguration.ConfigureJSignal(receiver);

            receiver.Logger.Info("Saving receiver defaults after reset");
            // Mode and mask are set from the earlier reply. The configuration is then expired so
            // the next read reflects them, and JSAVE stores everything sent above.
            SetDefaultJModeAndJMask(receiver, config);
            receiver.ExpireActiveConfiguration();
            receiver.SendCommand(HemisphereCommands.JSave, true);
        }

        /// <summary>
        /// Does nothing when there is no JSHOW command or reply. Otherwise PORTA is brought to
        /// 115200 and PORTB to 19200, leaving out the port currently in use.
        /// </summary>
        public static void ConfigureDefaultBaudrate(IGnssReceiver receiver, JshowCommand config)
        {
            if (config == null)
            {
                return;
            }

            if (config.Response == null)
            {
                return;
            }

            var portName = config.GetThisPortName();

            UpdateBaudRate(receiver, config, portName, "PORTA", BaudRate.B115200);
            UpdateBaudRate(receiver, config, portName, "PORTB", BaudRate.B19200);
        }

        /// <summary>
        /// The current rate is the first field of the first Baud entry whose last field is the
        /// target port or OTHER. The enum name without its B is the text compared, so B19200
        /// becomes 19200. When the two differ, or no entry matched, JBAUD is sent. The connected
        /// port is left alone because, as the log says, its rate cannot change while it is
        /// connected.
        /// </summary>
        private static void UpdateBaudRate(IGnssReceiver receiver, JshowCommand config, string portName, string targetPortName, BaudRate targetBaudRate)
        {
            if (portName != targetPortName)
            {
                var baudRate = config.Response[JshowCommand.JshowType.Baud]
                                   .Where(baudConfiguration => baudConfiguration.Data.Last() == targetPortName || baudConfiguration.Data.Last() == "OTHER")
                                   .Select(baudConfiguration => baudConfiguration.Data[0]).FirstOrDefault();

                var newBaudRate = targetBaudRate.ToString().Replace("B", string.Empty);

                if (baudRate?.Trim() != newBaudRate)
                {
                    var command = new JBaudCommand();
                    command.AtRate(targetBaudRate);
                    command.ForPort(targetPortName);
                    // The doubled braces in the interpolated string become literal {1}, {0} and
                    // {2}, so the formatter fills in the target port, the current rate, then the
                    // default rate.
                    receiver.Logger.WarnFormatted($@"{{1}} baud rate is set to {{0}}.  Setting back to default of {{2}}", baudRate, targetPortName, newBaudRate);
                    receiver.SendCommand(command, true);
                }
            }
            else
            {
                receiver.Logger.InfoFormatted("Current port {0} cannot change baud rate while it is currently connected", portName);
            }
        }
    }
}
