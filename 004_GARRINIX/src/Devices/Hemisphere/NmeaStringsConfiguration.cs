/*
 * Turns the per-sentence NMEA checkboxes into JASC output commands for the port being configured,
 * combining each sentence with the GP and multi-GNSS talker choices from NmeaTalkerConfiguration.
 * Save first reads which sentences are active from the cached JSHOW response. Then, for each
 * sentence and talker variant, it either enables the output at a capped rate or disables it at
 * rate zero, the latter only when the sentence is listed as active. Refresh uses the same JSHOW
 * parsing to set the checkboxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Nmea;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Hemisphere
{
    internal class NmeaStringsConfiguration : ReceiverConfiguration
    {
        /// <summary>
        /// Holds every HemisphereNmeaSentences value, each of which gets a parameter in the
        /// constructor. GetEnabledSentences matches reply names against these values.
        /// </summary>
        private readonly IEnumerable<HemisphereNmeaSentences> _values;

        public NmeaStringsConfiguration() : base(HemisphereConfigurations.NmeaStrings)
        {
            DisplayName = Resources.NMEASentences;
            Description = Resources.NMEASentencesDescription;

            _values = typeof(HemisphereNmeaSentences)
                .GetEnumValues()
                .Cast<HemisphereNmeaSentences>();

            foreach (var sentence in _values)
            {
                Parameters.Add(new HemisphereNmeaSentenceParameter(this, sentence));
            }
        }

        public override void Save(IGnssReceiver receiver)
        {
            var hemisphere = ((HemisphereReceiver) receiver);
            // Computed once before any command is sent, so it reflects the receiver state as it
            // was when Save started.
            var enabled = GetEnabledSentences(hemisphere);
            var talkerConfiguration = (NmeaTalkerConfiguration)receiver.GetConfiguration(HemisphereConfigurations.NmeaTalker);

            foreach (var item in Parameters.OfType<HemisphereNmeaSentenceParameter>())
            {
                JascCommand command;
                bool isTalkerEnabled;

                if (item.Message == HemisphereNmeaSentences.Zda)
                {
                    // ZDA is ALWAYS GP
                    command = new JascD1Command(ReceiverUpdateRates.One);
                    // ZDA uses the D1 command and passes true as the talker flag, so only its
                    // checkbox decides. EnableString replaces the rate given here.
                    this.InvalidateString(command, hemisphere, item, enabled, true);
                }
                else if (item.Message == HemisphereNmeaSentences.Gsv)
                {
                    // GSV is also sent for each of these four constellation talkers, and each of
                    // them follows the multi-GNSS choice.
                    var listOfGSVTalkers = new[] {"GL", "GA", "GB", "GQ"};

                    foreach (var talker in listOfGSVTalkers)
                    {
                        var gsvCommand = new JascCommand(talker, item.Message.ToString().ToUpperInvariant());
                        this.InvalidateString(gsvCommand, hemisphere, item, enabled, talkerConfiguration.IsMultiGnssEnabled);
                    }

                    command = new JascCommand($"GP", $"{item.Message}".ToUpperInvariant());
                    // The GP form follows the GPS choice. However, if the sentence is checked and
                    // neither talker is selected, the GP form is still enabled.
                    isTalkerEnabled = talkerConfiguration.IsGpsEnabled;

                    //if item is enabled and neither talker is selected
                    if (item.IsChecked && !talkerConfiguration.IsGpsEnabled && !talkerConfiguration.IsMultiGnssEnabled)
                    {
                        //GP is an acceptable final assumption
                        isTalkerEnabled = true;
                    }

                    this.InvalidateString(command, hemisphere, item, enabled, isTalkerEnabled);
                }
                else
                {
                    // Other sentences get a GN variant that follows the multi-GNSS choice and a GP
                    // variant that follows the GPS choice, with the same fallback. For example,
                    // GGA checked with only GN selected enables GN GGA, and disables GP GGA if GGA
                    // is in the enabled list.
                    command = new JascCommand("GN", item.Message.ToString().ToUpperInvariant());
                    this.InvalidateString(command, hemisphere, item, enabled, talkerConfiguration.IsMultiGnssEnabled);

                    command = new JascCommand($"GP", $"{item.Message}".ToUpperInvariant());
                    isTalkerEnabled = talkerConfiguration.IsGpsEnabled;

                    //if item is enabled and neither talker is selected
                    if (item.IsChecked && !talkerConfiguration.IsGpsEnabled && !talkerConfiguration.IsMultiGnssEnabled)
                    {
                        //GP is an acceptable final assumption
                        isTalkerEnabled = true;
                    }

                    this.InvalidateString(command, hemisphere, item, enabled, isTalkerEnabled);
                }
            }

            // Marks the cached configuration expired once all commands are sent.
            hemisphere.ExpireActiveConfiguration();
        }

        /// <summary>
        /// Either enables the command, or sends it at rate zero when the sentence is unchecked or
        /// its talker is off.
        /// </summary>
        private void InvalidateString(JascCommand command, HemisphereReceiver hemisphere,
            HemisphereNmeaSentenceParameter item, ICollection<HemisphereNmeaSentenceParameter> enabled,
            bool isTalkerEnabled)
        {
            if (item.IsChecked & isTalkerEnabled)
            {
                EnableString(hemisphere, command, item);
            }
            else if (!item.IsChecked || !isTalkerEnabled)
            {
                // The enabled list holds sentence parameters, not talker variants, so this check
                // is per sentence. A disable is sent for each variant whenever the sentence
                // appears in the list, whatever reply produced that entry.
                if (enabled.Contains(item))
                {
                    hemisphere.Logger.InfoFormatted("Disabling {0}", command.AsciiCommand.Trim());
                    command.AtRate(ReceiverUpdateRates.Zero);
                    hemisphere.SendConfigurationCommand(command, true);
                }
                else
                {
                    hemisphere.Logger.Debug(command.AsciiCommand.Trim() + " is already disabled");
                }
            }
        }

        private static void EnableString(HemisphereReceiver hemisphere, JascCommand command, HemisphereNmeaSentenceParameter item)
        {
            // A target rate of zero is raised to one on the receiver object itself. Enabling
            // therefore never asks for a zero rate, and later enables reuse the raised value.
            if (hemisphere.TargetUpdateRate == ReceiverUpdateRates.Zero)
            {
                hemisphere.TargetUpdateRate = ReceiverUpdateRates.One;
            }

            // The rate sent is GetMaxAllowedRate for this command id at the target rate. The log
            // line shows the target rate, which can differ from the rate actually sent.
            command.AtRate(UpdateRateConfiguration.GetMaxAllowedRate(command.CommandId, hemisphere, hemisphere.TargetUpdateRate));
            hemisphere.Logger.InfoFormatted("Enabling {0} at {1}", item.Message, hemisphere.TargetUpdateRate);
            hemisphere.SendConfigurationCommand(command, true);
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var hemisphere = (HemisphereReceiver)receiver;
            // With no valid configuration the whole setting is disabled, and the checkboxes keep
            // their current values.
            var configuration = hemisphere.GetValidActiveConfiguration(true);

            if (configuration == null)
            {
                IsEnabled = false;
                return;
            }
            this.IsEnabled = true;
            var enabled = GetEnabledSentences(hemisphere);

            foreach (var item in Parameters.OfType<HemisphereNmeaSentenceParameter>())
            {
                item.IsChecked = enabled.Contains(item);
            }
        }

        private List<HemisphereNmeaSentenceParameter> GetEnabledSentences(HemisphereReceiver hemisphere)
        {
            // A null response yields an empty list, so every sentence reads as off.
            var response = hemisphere.GetValidActiveConfiguration(false).Response;
            var enabled = new List<HemisphereNmeaSentenceParameter>();
            if (response == null)
            {
                return enabled;
            }
            // Port string used to keep only the JSHOW lines that belong to the port being
            // configured.
            var selectedPort = hemisphere.PortToConfigure.GetOtherPortString(hemisphere.ConnectedPort);

            foreach (var set in response)
            {
                // Only ASC entries describe output sentences, so every other JSHOW section is
                // skipped.
                if (set.Key != JshowCommand.JshowType.Asc)
                    continue;

                // Each ASC reply needs at least two fields. Field 1 is the rate, and the reply is
                // kept only when that rate is above zero and the reply comes from the selected
                // port. Field 0 is the sentence name, wrapped as $name, so that
                // NmeaString.GetMessage can extract the message. The message is then matched
                // case-insensitively to an enum value and its parameter. The same parameter can be
                // added more than once when several replies map to one sentence.
                enabled.AddRange(set.Value
                    .Where(reply => reply.Data.Count >= 2)
                    .Select(reply => new { reply, updateRate = reply.GetDouble(1) })
                    .Select(a => new { a, isSelectedPort = hemisphere.IsJshowDataFromSelectedPort(a.reply, selectedPort) })
                    .Where(a => a.a.updateRate > 0 && a.isSelectedPort)
                    .Select(a => a.a.reply.Data[0])
                    .Select(activeString => NmeaString.GetMessage("$" + activeString + ","))
                    .SelectMany(message => _values, (message, sentence) => new { message, sentence })
                    .Where(a => a.message.ToUpperInvariant() == a.sentence.ToString().ToUpperInvariant())
                    .Select(a => Parameters.OfType<HemisphereNmeaSentenceParameter>().FirstOrDefault(p => p.Message == a.sentence)));
            }

            return enabled;
        }
    }
}
