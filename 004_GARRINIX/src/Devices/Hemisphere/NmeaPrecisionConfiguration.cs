/*
 * Maps the NMEA decimal-place setting to a numeric parameter limited to 1 through 8, with a
 * default of 5. Saving sends NmeaPrecisionCommand, and refreshing sends its query form.
 */
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;
using System.Linq;

namespace GARRINIX.Devices.Hemisphere
{
    internal class NmeaPrecisionConfiguration : ReceiverConfiguration
    {
        public NmeaPrecisionConfiguration() : base(HemisphereConfigurations.NmeaPrecision)
        {
            DisplayName = Resources.NmeaPrecisionConfiguration;
            Description = Resources.NmeaPrecisionDescription;
            
            Parameters.Add(new NumericConfigurationParameter(this)
            {
                MinValue = 1,
                MaxValue = 8,
                Value = 5
            });
        }

        public override void Save(IGnssReceiver receiver)
        {
            // Always sends the set command, without comparing it against the receiver's current
            // value.
            var command = new NmeaPrecisionCommand(this.Parameters.OfType<NumericConfigurationParameter>().First().Value);
            receiver.SendCommand(command, true);
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var command = HemisphereCommands.NmeaPrecisionQuery;

            var result = receiver.SendCommand(command, true);

            // The value comes from the query command's Decimals, which its OnFieldParsed fills in.
            // On failure the parameter keeps its old value and the exception is logged.
            if (result.CompletedSuccessfully)
            {
                this.Parameters.OfType<NumericConfigurationParameter>().First().Value = command.Decimals;
                return;
            }

            receiver.Logger.WarnFormatted("Failed to refresh NMEA precision. {0}", result.Exception);
        }
    }
}
