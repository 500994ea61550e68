using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Exposes the static hold threshold of the navigation engine (cm/s, 0 to 255; 0 turns static
    /// hold off) as one numeric setting.
    /// </summary>
    public class StaticHoldThresholdConfiguration : ReceiverConfiguration
    {
        public StaticHoldThresholdConfiguration() : base(20)
        {
            DisplayName = "Static Hold Threshold";
            Description = "Speed in cm/s below which the receiver holds its position. 0 turns static hold off.";
            ThresholdParameter = new NumericConfigurationParameter(this);
            ThresholdParameter.MinValue = 0;
            ThresholdParameter.MaxValue = 255;
            Parameters.Add(ThresholdParameter);
        }

        public NumericConfigurationParameter ThresholdParameter { get; private set; }

        public override void Refresh(IGnssReceiver receiver)
        {
            PollNavigationEngineSettingsCommand response = ((UbloxReceiver)receiver).RetrieveEngineSettings();
            if (!response.StaticHoldThreshold.HasValue)
            {
                throw new ReceiverCommandFailedException("Failed to refresh static hold threshold");
            }
            ThresholdParameter.Value = response.StaticHoldThreshold.Value;
        }

        /// <summary>
        /// The other engine settings are passed as null so that only the threshold is changed.
        /// </summary>
        public override void Save(IGnssReceiver receiver)
        {
            NavigationEngineSettingsCommand command = new NavigationEngineSettingsCommand(null, null, null, (byte)ThresholdParameter.Value, null);
            receiver.SendCommand(command, true);
        }
    }
}
