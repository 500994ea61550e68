/*
 * Exposes the receiver mask angle as one numeric setting from 0 to 59 degrees. The value is read
 * from the cached active configuration and written with the JMask command.
 */
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;
using SELVEREN.Common.Units;
using System.Linq;

namespace GARRINIX.Devices.Hemisphere
{
    internal class MaskAngleConfiguration : ReceiverConfiguration
    {
        public MaskAngleConfiguration() : base(HemisphereConfigurations.Mask)
        {
            DisplayName = Resources.MaskAngle;
            Description = Resources.MaskAngleDescription;

            this.Parameters.Add(new NumericConfigurationParameter(this, 5)
            {
                MinValue = 0,
                MaxValue = 59,
                ImperialUnits = Unit.Degrees,
                MetricUnits = Unit.Degrees
            });
        }

        public override void Save(IGnssReceiver receiver)
        {
            var activeConfiguration = ((HemisphereReceiver) receiver).GetValidActiveConfiguration(false);
            var currentMask = (int?) null;

            // A missing or expired snapshot leaves currentMask null, and a null currentMask forces
            // the command to be sent.
            if (activeConfiguration != null && (!activeConfiguration.Expired))
                currentMask = activeConfiguration.Response.GetMask();

            var numericParameter = (NumericConfigurationParameter) this.Parameters.First();

            // JMask is sent only when the stored value is unknown or differs. For example, stored
            // 10 and chosen 10 sends nothing, while stored 10 and chosen 15 sends JMask with 15.
            if (!currentMask.HasValue || (numericParameter.Value != currentMask.Value))
                receiver.SendCommand(HemisphereCommands.JMask.WithValue(numericParameter.Value), true);

            ((HemisphereReceiver) receiver)?.ExpireActiveConfiguration();
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var response = ((HemisphereReceiver) receiver)
                .GetValidActiveConfiguration(false)?
                .Response;

            int? mask = response?.GetMask();

            var numericParameter = (NumericConfigurationParameter) this.Parameters.First();

            // When the configuration or its mask is unavailable, the parameter keeps its previous
            // value and only a warning is logged.
            if (mask != null)
            {
                numericParameter.Value = mask.Value;
                return;
            }

            receiver.Logger.Warn("Failed to determine mask angle");
        }
    }
}
