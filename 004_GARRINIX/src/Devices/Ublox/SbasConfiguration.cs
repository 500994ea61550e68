/*
 * Presents SBAS selection as a single pick list and converts between the receiver's SBAS scan
 * settings and a region choice. Refresh reads the current settings, maps disabled to None and auto
 * scan to Auto. Otherwise it matches the scanned PRNs against the clusters from the Hemisphere
 * namespace. Save reads the settings again so that usage and tracking count are carried over, then
 * sends a ConfigureSbasCommand with the fixed value for the chosen region. Both methods cast the
 * receiver to UbloxReceiver, which throws for any other receiver type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    public class SbasConfiguration : ReceiverConfiguration
    {
        private readonly SbasParameter _sbasPickListParameter;

        public SbasConfiguration() : base(3)
        {
            DisplayName = Resources.SBAS;
            Description = Resources.SBASDescription;

            _sbasPickListParameter = new SbasParameter(this);
            Parameters.Add(_sbasPickListParameter);
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var sbas = ((UbloxReceiver)receiver).RetrieveSbasConfigurations();

            // A null AutoScan is treated as a failed read and raises a warning before Enabled is
            // examined, so a disabled receiver in that state does not select None.
            if (sbas.AutoScan == null)
            {
                throw new ConfigurationWarningException(Resources.SBASConfigureWarning, Resources.SBASConfigureWarning);
            }

            if (sbas.Enabled == null || sbas.Enabled.Value == false)
            {
                _sbasPickListParameter.Select(SBAS.None);
                return;
            }

            if (sbas.AutoScan.Value)
            {
                _sbasPickListParameter.Select(SBAS.Auto);
                return;
            }

            // see what regions are scanned
            var found = new List<SBAS>();
            foreach (var cluster in Hemisphere.SbasCluster.SbasClusters)
            {
                var allFound = true;
                // A cluster matches only if every one of its PRNs is scanned. Extra scanned PRNs
                // do not disqualify it, so several clusters can match at once.
                foreach (var prn in cluster.PrnCodes)
                {
                    if (!sbas.ScannedPrns.Contains(prn))
                    {
                        allFound = false;
                        break;
                    }
                }

                if (allFound)
                {
                    found.Add(cluster.SbasCode);
                }
            }

            // Exactly one match selects that region. Zero or several matches both fall through to
            // Auto, with each match logged.
            if (found.Count == 1)
            {
                _sbasPickListParameter.Select(found.First());
                return;
            }

            receiver.Logger.Warn("Multiple SBAS modes detected, defaulting to AUTO");
            foreach (var sbasMode in found)
            {
                // Logs each match with its position and the total, for example 0/2 and then 1/2.
                receiver.Logger.WarnFormatted("Detected mode {0} {1}/{2}", sbasMode, found.IndexOf(sbasMode), found.Count);
            }

            _sbasPickListParameter.Select(SBAS.Auto);
        }

        public override void Save(IGnssReceiver receiver)
        {
            var current = ((UbloxReceiver)receiver).RetrieveSbasConfigurations();

            // Every value the command needs must have been read and an item must be selected.
            // Otherwise nothing is sent and a warning exception reports the failure.
            if (current.Enabled == null || current.ScanMode1 == null || current.ScanMode2 == null ||
               current.MaxSBASTracking == null || current.Usage == null || _sbasPickListParameter.SelectedItem == null)
            {
                receiver.Logger.WarnFormatted("Failed to save {0} after requesting configuration", DisplayName);
                throw new ConfigurationWarningException(string.Format(Resources.FailedToRefreshConfigurations, DisplayName), Resources.FailedToSave);
            }

            var pickListSelectedItem = (SBAS)_sbasPickListParameter.SelectedItem.Item;
            receiver.Logger.InfoFormatted("Updating SBAS to {0}", pickListSelectedItem);

            ConfigureSbasCommand command;

            // Every region keeps the current usage and tracking count, passes zero as the fourth
            // argument, and differs only in its fixed last value. Auto passes zero as that last
            // value.
            switch (pickListSelectedItem)
            {
                case SBAS.Auto:
                    command = new ConfigureSbasCommand(true, current.Usage.Value,
                        (byte)current.MaxSBASTracking.Value, 0, 0x00000000u);
                    break;

                case SBAS.EGNOS:
                    command = new ConfigureSbasCommand(true, current.Usage.Value,
                        (byte)current.MaxSBASTracking.Value, 0, 0x00000051u);
                    break;
                case SBAS.GAGAN:
                    command = new ConfigureSbasCommand(true, current.Usage.Value,
                        (byte)current.MaxSBASTracking.Value, 0, 0x00000080u);
                    break;
                case SBAS.MSAS:
                    command = new ConfigureSbasCommand(true, current.Usage.Value,
                        (byte)current.MaxSBASTracking.Value, 0, 0x00020200u);
                    break;
                case SBAS.SDCM:
                    command = new ConfigureSbasCommand(true, current.Usage.Value,
                        (byte)current.MaxSBASTracking.Value, 0, 0x00300020u);
                    break;
                case SBAS.SouthPAN:
                    command = new ConfigureSbasCommand(true, current.Usage.Value,
                        (byte)current.MaxSBASTracking.Value, 0, 0x00000004u);
                    break;
                case SBAS.WAAS:
                    command = new ConfigureSbasCommand(true, current.Usage.Value,
                        (byte)current.MaxSBASTracking.Value, 0, 0x0004A000u);
                    break;
                // None disables SBAS but still passes the current usage and tracking count.
                case SBAS.None:
                    command = new ConfigureSbasCommand(false, current.Usage.Value, (byte)current.MaxSBASTracking.Value, 0, 0);
                    break;
                default:
                    // An SBAS value with no case here throws, and nothing is sent.
                    throw new ArgumentOutOfRangeException();
            }

            receiver.SendCommand(command, true);
        }
    }
}
