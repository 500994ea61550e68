/*
 * Builds one checkbox per Hemisphere binary message, except Handler, Bin66 and Bin76, and keeps
 * them in step with the receiver. Refresh and Save both read the receiver's active configuration,
 * a Jshow response. GetEnabledSentences reduces that response to the messages running at a nonzero
 * rate on this port. Save sends a JBin command for every checked message, at the target update
 * rate capped by UpdateRateConfiguration.GetMaxAllowedRate. It sends rate zero only for unchecked
 * messages that are currently active. The receiver passed in must be a HemisphereReceiver, because
 * both methods cast it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Hemisphere
{
    internal class BinaryMessagesConfiguration : ReceiverConfiguration
    {
        public BinaryMessagesConfiguration() : base(HemisphereConfigurations.BinaryMessages)
        {
            DisplayName = Resources.BinaryMessages;
            Description = Resources.BinaryMessagesDescription;
            // Holds every enum member, including the three skipped below. GetEnabledSentences
            // matches reply numbers against all of them, but then drops any member that has no
            // parameter.
            _values = Enum.GetValues(typeof(HemisphereBinaryMessages)).Cast<HemisphereBinaryMessages>();

            foreach (var value in _values)
            {
                // These members get no checkbox, so Save never sends them and GetEnabledSentences
                // never reports them.
                switch (value)
                {
                    case HemisphereBinaryMessages.Handler:
                    case HemisphereBinaryMessages.Bin66:
                    case HemisphereBinaryMessages.Bin76:
                        break;
                    default:
                        Parameters.Add(new HemisphereBinaryMessageParameter(this, value));
                        break;
                }
            }
        }

        public override void Save(IGnssReceiver receiver)
        {
            var hReceiver = (HemisphereReceiver) receiver;
            // The active set is read once, before any command is sent, so changes made in the loop
            // do not affect it.
            var active = GetEnabledSentences(hReceiver.GetValidActiveConfiguration(false));

            foreach (var parameter in Parameters.OfType<HemisphereBinaryMessageParameter>())
            {
                var command = new JBinCommand(parameter.Value, hReceiver.TargetUpdateRate);

                if(parameter.IsChecked)
                {
                    // A target rate of Zero is raised to One on the receiver itself. Later
                    // messages in this loop, and any later caller, therefore see One.
                    if (hReceiver.TargetUpdateRate == ReceiverUpdateRates.Zero)
                    {
                        hReceiver.TargetUpdateRate = ReceiverUpdateRates.One;
                    }
                    // This overrides the rate given to the JBin constructor with the capped rate
                    // for this message id.
                    command.AtRate(UpdateRateConfiguration.GetMaxAllowedRate(command.CommandId, receiver, hReceiver.TargetUpdateRate));
                    receiver.Logger.InfoFormatted("Enabling {0} at {1}", parameter.Value, hReceiver.TargetUpdateRate);
                    receiver.SendCommand(command, true);
                }
                else if(active.Contains(parameter.Value))
                {
                    receiver.Logger.DebugFormatted("Disabling {0}", parameter.Value);
                    command.AtRate(ReceiverUpdateRates.Zero);
                    receiver.SendCommand(command, true);
                }
            }
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var hReceiver = (HemisphereReceiver) receiver;
            var active = GetEnabledSentences(hReceiver.GetValidActiveConfiguration(false));
            foreach (var parameter in Parameters.OfType<HemisphereBinaryMessageParameter>())
            {
                // Checkboxes are set only from the active set; nothing is sent to the receiver
                // here.
                parameter.IsChecked = active.Contains(parameter.Value);
            }
        }

        private readonly IEnumerable<HemisphereBinaryMessages> _values;

        /// <summary>
        /// Returns an empty list when the configuration has no response. Otherwise it walks every
        /// Bin entry, using the first data field of the ThisPort entry's first reply as this port's
        /// name.
        /// </summary>
        private List<HemisphereBinaryMessages> GetEnabledSentences(JshowCommand configCommand)
        {
            var response = configCommand.Response;

            if (response == null)
            {
                return new List<HemisphereBinaryMessages>();
            }

            var results = new List<HemisphereBinaryMessages>();
            string thisPort = string.Empty;
            if (response.ContainsKey(JshowCommand.JshowType.ThisPort))
            {
                thisPort = response[JshowCommand.JshowType.ThisPort].First().Data[0];
            }

            foreach (var configEntry in response)
            {
                if (configEntry.Key == JshowCommand.JshowType.Bin)
                {
                    // Each reply needs at least two fields: field 0 is the message number and
                    // field 1 is the rate. An optional field 2 must equal this port. For example,
                    // ["65","0.2","A"] with thisPort "B" is dropped, while ["65","0.2"] is kept
                    // because its rate is above zero. "65" is then matched against each enum
                    // member's integer value. A message listed twice appears twice in the result.
                    results.AddRange(configEntry
                        .Value
                        .Where(reply => reply.Data.Count >= 2)
                        .Select(reply => new {reply, updateRate = reply.GetDouble(1)})
                        .Select(a => new {a, isThisPort = a.reply.Data.Count <= 2 || a.reply.Data[2] == thisPort})
                        .Where(a => a.a.updateRate > 0 && a.isThisPort)
                        .Select(a => a.a.reply.Data[0])
                        .SelectMany(message => _values, (message, sentence) => new {message, sentence})
                        .Where(a => Convert.ToInt32(a.message) == (int) a.sentence)
                        .Select(a => Parameters.OfType<HemisphereBinaryMessageParameter>().FirstOrDefault(p => p.Value == a.sentence))
                        .Where(p => p != null)
                        .Select(p => p.Value));
                }
            }

            return results;
        }
    }

    /// <summary>
    /// A checkbox bound to one binary message, labelled with the enum name.
    /// </summary>
    class HemisphereBinaryMessageParameter : CheckboxConfigurationParameter
    {
        private readonly HemisphereBinaryMessages _value;

        public HemisphereBinaryMessageParameter(BinaryMessagesConfiguration parent, HemisphereBinaryMessages value)
            : base(parent, null, false)
        {
            _value = value;
            DisplayName = _value.ToString();
            // Any member not listed here makes the constructor throw. BinaryMessagesConfiguration
            // builds one of these for every member it does not skip, so a new enum member needs a
            // case here.
            switch (value)
            {
                case HemisphereBinaryMessages.Bin1:
                    Description = Resources.Bin1Description;
                    break;
                case HemisphereBinaryMessages.Bin35:
                    Description = "BeiDou ephemeris information";
                    break;
                case HemisphereBinaryMessages.Bin36:
                    Description = "BeiDou code and carrier phase information (all frequencies)";
                    break;
                case HemisphereBinaryMessages.Bin65:
                    Description = Resources.Bin65Description;
                    break;
                case HemisphereBinaryMessages.Bin66:
                    Description = Resources.Bin66Description;
                    break;
                case HemisphereBinaryMessages.Bin76:
                    Description = Resources.Bin76Description;
                    break;
                case HemisphereBinaryMessages.Bin93:
                    Description = "SBAS ephemeris information";
                    break;
                case HemisphereBinaryMessages.Bin94:
                    Description = "Ionospheric and UTC conversion parameters";
                    break;
                case HemisphereBinaryMessages.Bin95:
                    Description = Resources.Bin95Desciption;
                    break;
                case HemisphereBinaryMessages.Bin96:
                    Description = Resources.Bin96Description;
                    break;
                case HemisphereBinaryMessages.Handler:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        public HemisphereBinaryMessages Value
        {
            get { return _value; }
        }
    }
}
