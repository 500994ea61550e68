/*
 * Maps the SBAS usage flags of a u-blox receiver to checkboxes. Refresh polls the receiver's SBAS
 * configuration and ticks each box whose bit is set. Save polls again, ORs the ticked bits
 * together and sends one configure command. Both methods cast the receiver to UbloxReceiver, so
 * any other receiver throws InvalidCastException.
 */
using System.Linq;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// One checkbox per SBAS usage bit (ranging, corrections, integrity). Save keeps the other
    /// SBAS settings as last polled.
    /// </summary>
    public class SbasUsageConfiguration : ReceiverConfiguration
    {
        public SbasUsageConfiguration() : base(19)
        {
            DisplayName = "SBAS Usage";
            Description = "Sets what the SBAS satellites are used for.";

            Parameters.Add(new CheckboxConfigurationParameter<SbasUsage>(this, SbasUsage.Range, "Ranging"));
            Parameters.Add(new CheckboxConfigurationParameter<SbasUsage>(this, SbasUsage.DiffCorr, "Differential Corrections"));
            Parameters.Add(new CheckboxConfigurationParameter<SbasUsage>(this, SbasUsage.Integrity, "Integrity"));
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var sbas = ((UbloxReceiver)receiver).RetrieveSbasConfigurations();
            if (sbas.Usage == null)
            {
                throw new ReceiverCommandFailedException("Failed to refresh SBAS usage");
            }

            foreach (var parameter in Parameters.OfType<CheckboxConfigurationParameter<SbasUsage>>())
            {
                // Each box reflects one bit; e.g. a usage holding Range and Integrity ticks
                // Ranging and Integrity and clears Differential Corrections.
                parameter.IsChecked = (sbas.Usage.Value & parameter.ID) != 0;
            }
        }

        public override void Save(IGnssReceiver receiver)
        {
            var current = ((UbloxReceiver)receiver).RetrieveSbasConfigurations();
            // All four fields must have been read back, because each is sent again unchanged. A
            // missing field stops the save with a logged warning before anything is sent.
            if (current.Enabled == null || current.ScanMode1 == null || current.ScanMode2 == null ||
                current.MaxSBASTracking == null)
            {
                receiver.Logger.WarnFormatted("Failed to save {0} after requesting configuration", DisplayName);
                throw new ConfigurationWarningException(string.Format(Resources.FailedToRefreshConfigurations, DisplayName), Resources.FailedToSave);
            }

            // If no box is ticked, the command goes out with usage 0.
            SbasUsage usage = 0;
            foreach (var parameter in Parameters.OfType<CheckboxConfigurationParameter<SbasUsage>>().Where(p => p.IsChecked))
            {
                usage |= parameter.ID;
            }

            receiver.Logger.InfoFormatted("Updating SBAS usage to {0}", usage);
            receiver.SendCommand(new ConfigureSbasCommand(current.Enabled.Value, usage, (byte)current.MaxSBASTracking.Value,
                current.ScanMode2.Value, current.ScanMode1.Value), true);
        }
    }
}
