/*
 * Exposes one checkbox parameter per u-blox NMEA message and keeps those checkboxes in step with
 * the receiver. The constructor builds the parameters, and Refresh polls each message's per-port
 * output rate and checks the box when the rate on the active port is above zero. Save sends a rate
 * of 1 or 0 for every message. The dictionary maps messages to parameters and is the collection
 * both Save and Refresh iterate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    class NmeaMessageConfiguration : ReceiverConfiguration
    {
        private readonly Dictionary<UbloxNmeaMessages, UbloxNmeaMessageParameter> _parameters = 
            new Dictionary<UbloxNmeaMessages, UbloxNmeaMessageParameter>();

        public NmeaMessageConfiguration() 
            : base(ConfigurationParameterTypes.UbloxActiveProtocol)
        {
            DisplayName = Resources.NMEAMessages;
            Description = Resources.NMEAMessagesDescription + Resources.SensorDriverNmeaMessagesNote;

            // Every enum value gets a parameter except the six skipped below, so enum members
            // added later are picked up without changes here.
            foreach (var m in Enum.GetValues(typeof (UbloxNmeaMessages)).Cast<UbloxNmeaMessages>())
            {
                if (m == UbloxNmeaMessages.Gbq
                    || m == UbloxNmeaMessages.Glq
                    || m == UbloxNmeaMessages.Gnq
                    || m == UbloxNmeaMessages.Gpq 
                    || m == UbloxNmeaMessages.Vlw 
                    || m == UbloxNmeaMessages.Txt)
                    continue;

                var param = new UbloxNmeaMessageParameter(this, m);
                _parameters.Add(m, param);
                Parameters.Add(param);
            }
        }

        public override void Save([NotNull] IGnssReceiver receiver)
        {
            foreach (var message in _parameters.Values)
            {
                // A checked box maps to rate 1 and an unchecked one to 0, and messages are sent
                // one command at a time.
                var command = new SetMessageRateCommand(message.Message, (byte)(message.IsChecked ? 1 : 0));
                DeviceCommandResult result = receiver.SendCommand(command, true);

                receiver.Logger.InfoFormatted("Setting {0} message enabled: {1}", message.Message, message.IsChecked);

                // The first failure throws, so messages later in the dictionary are not sent
                // during that Save call.
                if (!result.CompletedSuccessfully)
                {
                    throw new ConfigurationWarningException(
                        string.Format(Resources.FailedToSaveUpdateRate, message.DisplayName), 
                        string.Format(Resources.FailedToSetUpdateRate, message.DisplayName));
                }
            }
        }

        public override void Refresh([NotNull] IGnssReceiver receiver)
        {
            // The cast throws InvalidCastException when the receiver is not a UbloxReceiver.
            var ublox = (UbloxReceiver)receiver;

            if (ublox.ActivePortId == null)
            {
                receiver.Logger.Warn("Active port ID could not be determined.  Re-requesting");
                var pollPortConfig = new PollPortConfigCommand();
                ublox.SendCommand(pollPortConfig, true);

                // If ActivePortId is still null after this poll, the rate lookup below falls back
                // to index 3.
                ublox.ActivePortId = pollPortConfig.PortID;
            }

            foreach (var param in _parameters)
            {
                var command = new PollMessageConfigCommand(param.Key);
                ublox.SendCommand(command, true);

                // A null rate table leaves that checkbox as it was.
                if (command.PortSendRates != null)
                {
                    // Rates are indexed by port ID. A rate of 1 on the active port checks the box,
                    // and 0 clears it.
                    if (command.PortSendRates[ublox.ActivePortId ?? 3] > 0)
                        param.Value.IsChecked = true;
                    else
                        param.Value.IsChecked = false;
                }
            }
        }
    }
}
