/*
 * Holds the GP and multi-GNSS talker checkboxes and derives them from the receiver's JSHOW ASC
 * output for the configured port. Refresh also restricts the multi-GNSS option according to the
 * active subscription. Save applies the choice by saving the NMEA sentence configuration first and
 * then choosing the signal set. ConfigureJSignal refreshes, sends an exclude command with the
 * default signal value, then includes the GPS table, the multi-GNSS table or both, depending on
 * the receiver model.
 */
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;
using GARRINIX.Nmea;

using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GARRINIX.Devices.Hemisphere
{
    public class NmeaTalkerConfiguration : ReceiverConfiguration
    {
        /// <summary>
        /// Talker prefixes that count as multi-GNSS when a JSHOW sentence name starts with one of
        /// them.
        /// </summary>
        public static readonly List<string> multiGnssTalkers = new List<string>()
            {"GN", "GL", "GB", "GA"};

        public NmeaTalkerConfiguration() : base(HemisphereConfigurations.NmeaTalker)
        {
            DisplayName = Resources.NmeaTalkerId;
            Description = Resources.NmeaTalkerIdDescription;
            GpParameter = new NmeaTalkerParameter(this, NmeaTalker.Gp);
            GnParameter = new NmeaTalkerParameter(this, NmeaTalker.Gn);
            Parameters.Add(GpParameter);
            Parameters.Add(GnParameter);
        }

        public NmeaTalkerParameter GpParameter { get; }

        public NmeaTalkerParameter GnParameter { get; }

        public override void Save(IGnssReceiver receiver)
        {
            // The sentence configuration is saved first. Its Save reads IsGpsEnabled and
            // IsMultiGnssEnabled from the NmeaTalker configuration the receiver returns, so the
            // talker choice shapes which GP and GN variants are sent.
            receiver.GetConfiguration(HemisphereConfigurations.NmeaStrings).Save(receiver);

            this.ConfigureJSignal(receiver);
        }

        public bool IsMultiGnssEnabled => GnParameter.IsChecked;

        public bool IsGpsEnabled => GpParameter.IsChecked;


        public override void Refresh(IGnssReceiver receiver)
        {
            var hemisphere = (HemisphereReceiver)receiver;
            var configuration = hemisphere.GetValidActiveConfiguration(false);

            if (configuration?.Response == null)
            {
                receiver.Logger.Warn("Failed to refresh nmea talker configuration because jshow command did not reply");
                return;
            }

            // GN stays selectable when the subscription includes MultiConstellation, or when no
            // subscription information is available at all.
            var subscriptionCheck = false;
            if (hemisphere.ActiveSubscription != null)
            {
                var subscriptionFeatureSubscriptions = hemisphere.ActiveSubscription.GetFeatureSubscriptions();
                if (subscriptionFeatureSubscriptions.HasFlag(SubscriptionFeatures.MultiConstellation))
                {
                    subscriptionCheck = true;
                }
            }
            else
            {
                receiver.Logger.Warn("Could not determine active subscription info, showing GLONASS option anyway");
                subscriptionCheck = true;
            }


            // Without that feature, GN is unchecked and locked before the JSHOW scan, and the scan
            // may still check it again.
            if(!subscriptionCheck)
            {
                GnParameter.IsChecked = false;
                GnParameter.IsEditable = false;
            }


            // Without an ASC section no sentence output is reported, so both talkers read as off.
            if (!configuration.Response.ContainsKey(JshowCommand.JshowType.Asc))
            {
                foreach (var nmeaTalkerParameter in Parameters.OfType<NmeaTalkerParameter>())
                {
                    nmeaTalkerParameter.IsChecked = false;
                }

                return;
            }
            
            var replies = configuration.Response[JshowCommand.JshowType.Asc];

            var isGpActive = false;
            var isMultiActive = false;

            // A 10 ms pause is taken when the configured port is not the connected one.
            if (!hemisphere.IsConfiguringConnectedPort)
            {
                Thread.Sleep(10);
            }
            var selectedPort = hemisphere.PortToConfigure.GetOtherPortString(hemisphere.ConnectedPort);

            foreach (var jshowResponse in replies)
            {
                if (jshowResponse.Data.Count <= 0)
                    continue;

                var data = jshowResponse.Data[0];

                if (!hemisphere.IsJshowDataFromSelectedPort(jshowResponse, selectedPort))
                    continue;

                // A name containing GP anywhere counts as GPS, such as GPGGA. Otherwise a name
                // starting with GN, GL, GB or GA counts as multi-GNSS, such as GNGSA. GP is tested
                // first, so one name never counts for both.
                if (data.Contains(NmeaTalker.Gp.ToString().ToUpper()))
                {
                    GpParameter.IsChecked = true;
                    isGpActive = true;
                }
                else if (multiGnssTalkers.Any(x => data.StartsWith(x)))
                {
                    isMultiActive = true;
                    GnParameter.IsChecked = true;
                }

                // Scanning stops as soon as both talkers have been seen.
                if (isGpActive & isMultiActive)
                {
                    break;
                }
            }

            // Talkers not seen on this port are unchecked, so the boxes match the reported output.
            if (!isGpActive)
            {
                GpParameter.IsChecked = false;
            }

            if (!isMultiActive)
            {
                GnParameter.IsChecked = false;

                return;
            }

            // GN output is reported even though the subscription lacks the feature. A warning is
            // logged and editing is re-enabled on the checked GN box.
            if (!subscriptionCheck)
            {
                receiver.Logger.Warn("Subscription states there is no Glonass, but there are Glonass messages enabled");
                if (GnParameter != null)
                {
                    GnParameter.IsEditable = true;
                }
            }
        }

        public void ConfigureJSignal(IGnssReceiver receiver)
        {
            // Refresh runs first, so the talker flags used below come from the receiver's reported
            // output whenever a JSHOW ASC response is available.
            Refresh(receiver);
            receiver.SendCommand(JSignalCommand.WithExclude(default(JSignalCommand.JSignals)), true); // Also ensures receiver is setup for Talker change.

            // Models are matched by exact name. GNS3S gets the single-frequency tables, GNS3M gets
            // the multi-frequency tables, and any other model gets the legacy tables.
            switch (receiver.ReceiverModel)
            {
                case "GNS3S":
                    SetGns3SingleFrequencySignal(receiver);
                    break;

                case "GNS3M":
                    SetGns3MultiFrequencySignal(receiver);
                    break;

                default:
                    this.SetLegacyGnsjSignal(receiver);
                    break;
            }
        }

        private void SetLegacyGnsjSignal(IGnssReceiver receiver)
        {
            // With both talkers, the concatenated GPS and multi-GNSS tables are included. With one
            // talker, only its own table is included. With neither, no include command is sent.
            if (IsGpsEnabled && IsMultiGnssEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(
                    JSignalConfigurations.GNSLegacyGpsSignals.Concat(JSignalConfigurations.GNSLegacyMultiGnssSignals).ToArray()), true);
            }
            else if (IsGpsEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(JSignalConfigurations.GNSLegacyGpsSignals), true);
            }
            else if (IsMultiGnssEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(JSignalConfigurations.GNSLegacyMultiGnssSignals), true);
            }

        }

        private void SetGns3SingleFrequencySignal(IGnssReceiver receiver)
        {
            // Same selection as the legacy method, using the GNS3S tables.
            if (IsGpsEnabled && IsMultiGnssEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(
                    JSignalConfigurations.GNS3SGpsSignals.Concat(JSignalConfigurations.GNS3SMultiGnssSignals).ToArray()), true);
            }
            else if (IsGpsEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(JSignalConfigurations.GNS3SGpsSignals), true);
            }
            else if (IsMultiGnssEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(JSignalConfigurations.GNS3SMultiGnssSignals), true);
            }
        }

        private void SetGns3MultiFrequencySignal(IGnssReceiver receiver)
        {
            // Same selection as the legacy method, using the GNS3M tables.
            if (IsGpsEnabled && IsMultiGnssEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(
                    JSignalConfigurations.GNS3MGpsSignals.Concat(JSignalConfigurations.GNS3MMultiGnssSignals).ToArray()), true);
            }
            else if (IsGpsEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(JSignalConfigurations.GNS3MGpsSignals), true);
            }
            else if (IsMultiGnssEnabled)
            {
                receiver.SendCommand(JSignalCommand.WithInclude(JSignalConfigurations.GNS3MMultiGnssSignals), true);
            }
        }
    }
}
