/*
 * Keeps the elevation mask angle as one numeric parameter, created with 5 and limited to 0–60.
 * Refresh reads the minimum elevation from the receiver's navigation engine settings poll and
 * throws if the response lacks it. Save sends a navigation engine settings command that carries
 * only that angle.
 */
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Commands;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    public class ElevationMaskAngleConfiguration : ReceiverConfiguration
    {
        public ElevationMaskAngleConfiguration()
            : base((byte)ConfigurationType.Position)
        {
            DisplayName = Resources.ElevationMaskAngle;
            Description = Resources.ElevationMaskAngleDescription;
            MaskAngleParameter = new NumericConfigurationParameter(this, 5);
            MaskAngleParameter.MinValue = 0;
            MaskAngleParameter.MaxValue = 60;
            Parameters.Add(MaskAngleParameter);
        }

        public NumericConfigurationParameter MaskAngleParameter { get; private set; }

        public override void Refresh(IGnssReceiver receiver)
        {
            PollNavigationEngineSettingsCommand response = ((UbloxReceiver) receiver).RetrieveEngineSettings();
            if (!response.MinElevation.HasValue)
            {
                throw new ReceiverCommandFailedException("Failed to refresh elevation mask");
            }
            MaskAngleParameter.Value = response.MinElevation.Value;
        }

        public override void Save(IGnssReceiver receiver)
        {
            // The value is cast to sbyte, which holds the whole 0 to 60 range; the other four
            // arguments are null.
            NavigationEngineSettingsCommand command = new NavigationEngineSettingsCommand(null, null, (sbyte)MaskAngleParameter.Value, null, null);
            receiver.SendCommand(command, true);
        }
    }
}
