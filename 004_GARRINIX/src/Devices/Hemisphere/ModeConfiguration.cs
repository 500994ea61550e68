/*
 * Presents a fixed subset of JMode values as checkboxes and keeps them in step with the modes the
 * active configuration reports as enabled. Refresh copies the reported set into the checkboxes.
 * Save compares the checkboxes with the reported set and sends an enable or disable JModeCommand
 * only for modes whose state differs. It then marks the cached configuration expired.
 */
using System.Linq;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Hemisphere
{
    internal class ModeConfiguration : ReceiverConfiguration
    {
        public ModeConfiguration() : base(HemisphereConfigurations.Mode)
        {
            DisplayName = Resources.ReceiverMode;
            Description = Resources.ReceiverModeDescription;

            var modes = typeof(JMode).GetEnumValues().Cast<JMode>();

            // Enum values not listed in the switch get no parameter, so they are neither shown nor
            // changed by Save.
            foreach (var mode in modes)
            {
                switch (mode)
                {
                    case JMode.GpsOnly:
                    case JMode.Mixed:
                    case JMode.NullNmea:
                    case JMode.SbasR:
                    case JMode.SureTrack:
                    case JMode.Tunnel:
                        Parameters.Add(new JModeParameter(this, mode));
                        break;
                }
            }
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var activeConfiguration = ((HemisphereReceiver) receiver)
                .GetValidActiveConfiguration(false);

            if (activeConfiguration == null)
            {
                receiver.Logger.Warn("Failed to refresh receiver mode");
                return;
            }

            var values = activeConfiguration.GetEnabledModes(receiver);

            // A null mode list is treated as all modes off, so no check from an earlier refresh is
            // left standing.
            if (values == null)
            {
                foreach (var jModeParameter in this.Parameters.OfType<JModeParameter>())
                {
                    jModeParameter.IsChecked = false;
                }

                receiver.Logger.WarnFormatted("No modes were not found in {0}", activeConfiguration);
                return;
            }

            // Each checkbox mirrors membership in the reported set. A mode enabled on the receiver
            // that has no parameter is ignored.
            foreach (var jModeParameter in this.Parameters.OfType<JModeParameter>())
            {
                if (values.Contains(jModeParameter.Value))
                {
                    jModeParameter.IsChecked = true;
                }
                else
                {
                    jModeParameter.IsChecked = false;
                }
            }
        }

        public override void Save(IGnssReceiver receiver)
        {
            var hemisphere = (HemisphereReceiver)receiver;
            // A null mode list becomes an empty array. In that case every checked mode is sent as
            // an enable and no disables are sent.
            var enabledModes = hemisphere
                .GetValidActiveConfiguration(false)
                .GetEnabledModes(receiver) ?? new JMode[0];

            foreach (var jModeParameter in this.Parameters.OfType<JModeParameter>())
            {
                var jMode = new JModeCommand(jModeParameter.Value);

                // Commands go out only for differences. A mode that is checked but not enabled
                // gets the enable form, one that is unchecked but enabled gets AsDisabled, and a
                // matching state sends nothing.
                if (jModeParameter.IsChecked)
                {
                    if (!enabledModes.Contains(jModeParameter.Value))
                    {
                        receiver.Logger.InfoFormatted("Enabling {0}", jModeParameter.Value);
                        receiver.SendCommand(jMode, true);
                    }
                }
                else
                {
                    if (enabledModes.Contains(jModeParameter.Value))
                    {
                        receiver.Logger.DebugFormatted("Disabling {0}", jModeParameter.Value);
                        receiver.SendCommand(jMode.AsDisabled(), true);
                    }
                }
            }

            // Marks the snapshot expired after sending. Code that checks Expired, as
            // MaskAngleConfiguration.Save does, then stops trusting the values from before the
            // change.
            hemisphere.ExpireActiveConfiguration();
        }
    }
}
