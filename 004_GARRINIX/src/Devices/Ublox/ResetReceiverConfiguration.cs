/*
 * Provides a receiver-reset page with one button parameter offering a restore-defaults action and
 * a cancel action. Restoring sends the reset-to-defaults command and then calls ConfigureDefaults.
 * ConfigureDefaults polls the receiver version, blocks until the poll completes, and applies the
 * M8N or M8T profile. An unknown type or a failed poll falls back to the M8N profile. Each profile
 * sets NMEA rates, navigation engine settings and the port, then sends the GNSS system blocks, and
 * saves last. Save and Refresh do nothing for this page.
 */
using System.Threading.Tasks;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    public class ResetReceiverConfiguration : ReceiverConfiguration
    {
        public ResetReceiverConfiguration() : base(8)
        {
            DisplayName = Resources.ReceiverReset;
            Description = Resources.FactoryResetDescription;

            Parameters.Add(new ButtonConfigurationParameter(this, Resources.ResetReceiver,
                ButtonConfigurationParameter.New(OnJuniperFactoryReset, Resources.RestoreDefaults),
                ButtonConfigurationParameter.New(OnCancel, Resources.Cancel)
                )
            {
                ConfirmMessageCaption = Resources.ReceiverReset,
                ConfirmMessageText = Resources.Reset_Receiver_Prompt,
            });
        }

        private Task OnCancel(IGnssReceiver receiver)
        {
            // Returns an already completed task, so the button's cancel path does no receiver
            // work.
            return Task.FromResult(true);
        }

        private Task OnJuniperFactoryReset(IGnssReceiver receiver)
        {
            // The factory reset goes out first, so the defaults below are applied on top of it.
            receiver.SendCommand(new ResetDefaultsCommand(), true);
            // The cast throws InvalidCastException when the receiver is not a UbloxReceiver.
            ConfigureDefaults((UbloxReceiver)receiver);
            return Task.FromResult(true);
        }

        public override void Save(IGnssReceiver receiver)
        {
        }

        public override void Refresh(IGnssReceiver receiver)
        {
        }

        public static void ConfigureDefaults(UbloxReceiver receiver)
        {
            var pollRecieverVersionCommand = new PollRecieverVersionCommand();
            var result = receiver.SendCommand(pollRecieverVersionCommand);
            // Blocks the calling thread until the version poll finishes. ReceiverType is used only
            // when the command completed successfully.
            result.CommandWaitHandle.WaitOne();

            var type = result.CompletedSuccessfully ? pollRecieverVersionCommand.ReceiverType : UbloxReceiverType.Unknown;

            switch (type)
            {
                case UbloxReceiverType.M8N:
                    ConfigureDefaultM8N(receiver);
                    break;
                case UbloxReceiverType.M8T:
                    ConfigureDefaultM8T(receiver);
                    break;
                default:
                    ConfigureDefaultM8N(receiver);
                    break;
            }
        }

        private static void ConfigureDefaultM8N(UbloxReceiver receiver)
        {
            ConfigureM8Common(receiver);
            // The M8N profile sends five GNSS blocks. It differs from the M8T profile by omitting
            // the block with id 4 and by passing 0x01 instead of 0x05 as the last value of the id
            // 5 block.
            receiver.SendCommand(new GnssSystemConfigurationCommand(32, new[]
            {
                new GnssSystemConfigBlock(0,8,16,true , 0x01),
                new GnssSystemConfigBlock(1,1,3,true,0x01),
                new GnssSystemConfigBlock(3,8,16,false , 0x01),
                new GnssSystemConfigBlock(5,0,3,true,0x01),
                new GnssSystemConfigBlock(6,8,14,true,0x01)
            }), true);
            // Saving comes last, so every setting sent before it is included in the save.
            receiver.SendCommand(new SaveConfigCommand(), true);
        }

        private static void ConfigureDefaultM8T(UbloxReceiver receiver)
        {
            ConfigureM8Common(receiver);
            // Six blocks are sent: the five M8N entries plus a disabled block with id 4, and 0x05
            // as the last value of the id 5 block.
            receiver.SendCommand(new GnssSystemConfigurationCommand(32, new[]
            {
                new GnssSystemConfigBlock(0,8,16,true , 0x01),
                new GnssSystemConfigBlock(1,1,3,true,0x01),
                new GnssSystemConfigBlock(3,8,16,false , 0x01),
                new GnssSystemConfigBlock(4,0,8,false,0x03),
                new GnssSystemConfigBlock(5,0,3,true,0x05),
                new GnssSystemConfigBlock(6,8,14,true,0x01)
            }), true);
            receiver.SendCommand(new SaveConfigCommand(), true);
        }

        /// <summary>
        /// Rates and engine settings are sent before the port change to 115200 baud. The save
        /// command is sent by the callers after the GNSS system configuration, so that everything
        /// before it is persisted.
        /// </summary>
        private static void ConfigureM8Common(UbloxReceiver receiver)
        {
            SetDefaultNmeaRates(receiver);
            SetDefaultNavigationEngineSettings(receiver);
            // Port 1 is set to 115200 baud, with the other arguments passed as zero or null.
            receiver.SendCommand(new SetPortConfigCommand(1,
                0,null,
                115200,
                0, 0), true);
        }

        private static void SetDefaultNavigationEngineSettings(UbloxReceiver receiver)
        {
            receiver.SendCommand(new NavigationEngineSettingsCommand(
                UbloxPlatform.Pedestrian,
                PositionFixingMode.Auto2D3D,
                0,
                10000,
                5,
                250,
                250,
                100,
                300,
                20,
                60,
                0,
                0,
                1,
                UbloxUtcStandard.Unspecified), true);
        }

        private static void SetDefaultNmeaRates(UbloxReceiver receiver)
        {
            // Each listed NMEA message is set to rate 1. Messages not listed are not changed by
            // this method.
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Gga, 1), true);
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Gll, 1), true);
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Gsa, 1), true);
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Gsv, 1), true);
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Rmc, 1), true);
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Vtg, 1), true);
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Gst, 1), true);
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Zda, 1), true);
            receiver.SendCommand(new SetMessageRateCommand(UbloxNmeaMessages.Gns, 1), true);
        }

    }
}
