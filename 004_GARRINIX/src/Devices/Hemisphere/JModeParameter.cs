/*
 * Wraps one receiver mode as a checkbox configuration entry under a ModeConfiguration, giving it a
 * localized display name and description chosen by mode from the application's resources. The mode
 * is fixed at construction and exposed read-only through Value. The constructor is internal, so
 * entries can only be created from inside this assembly, and the text is chosen once there and not
 * recomputed.
 */
using System;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using System.Linq.Expressions;
using System.Timers;

namespace GARRINIX.Devices.Hemisphere
{
    public class JModeParameter : CheckboxConfigurationParameter
    {
        private readonly JMode _value;

        internal JModeParameter(ModeConfiguration parent, JMode value) : base(parent, null, false)
        {
            this._value = value;

            // Value reads _value, so the assignment above must come before the switch; each listed
            // case sets both DisplayName and Description, so no listed mode is left with only one
            // of them.
            switch (this.Value)
            {
                case JMode.Base:
                    this.DisplayName = GARRINIX.Properties.Resources.Base;
                    this.Description = GARRINIX.Properties.Resources.BaseDescription;
                    break;
                case JMode.FixLoc:
                    this.DisplayName = GARRINIX.Properties.Resources.FixLocMode;
                    this.Description = GARRINIX.Properties.Resources.FixLocModeDescription;
                    break;
                case JMode.Forest:
                    this.DisplayName = GARRINIX.Properties.Resources.Forest;
                    this.Description = GARRINIX.Properties.Resources.ForestModeDescription;
                    break;
                case JMode.GloFix:
                    this.DisplayName = GARRINIX.Properties.Resources.GlofixMode;
                    this.Description = GARRINIX.Properties.Resources.GloFixModeDescription;
                    break;
                // GpsOnly and GloOff share one name and one description, so the two entries cannot
                // be told apart by their text.
                case JMode.GpsOnly:
                case JMode.GloOff:
                    this.DisplayName = GARRINIX.Properties.Resources.GpsOnlyMode;
                    this.Description = GARRINIX.Properties.Resources.GpsOnlyModeDescription;
                    break;
                case JMode.L1Only:
                    this.DisplayName = GARRINIX.Properties.Resources.L1OnlyMode;
                    this.Description = GARRINIX.Properties.Resources.L1OnlyModeDescription;
                    break;
                case JMode.Mixed:
                    this.DisplayName = GARRINIX.Properties.Resources.MixedMode;
                    this.Description = GARRINIX.Properties.Resources.MixedModeDescription;
                    break;
                case JMode.NullNmea:
                    this.DisplayName = GARRINIX.Properties.Resources.NullNmeaMode;
                    this.Description = GARRINIX.Properties.Resources.NULLNmeaModeDescription;
                    break;
                case JMode.SbasNoRtk:
                    this.DisplayName = GARRINIX.Properties.Resources.SBASNoRtkMode;
                    this.Description = GARRINIX.Properties.Resources.SBASNoRtkDescription;
                    break;
                case JMode.SbasR:
                    this.DisplayName = GARRINIX.Properties.Resources.SbasRanging;
                    this.Description = GARRINIX.Properties.Resources.SBASRangingDescription;
                    break;
                case JMode.SureTrack:
                    this.DisplayName = GARRINIX.Properties.Resources.SureTrack;
                    this.Description = GARRINIX.Properties.Resources.SureTrackDescription;
                    break;
                case JMode.TimeKeep:
                    this.DisplayName = GARRINIX.Properties.Resources.NMEATimeKeep;
                    this.Description = GARRINIX.Properties.Resources.NmeaTimeKeepDescription;
                    break;
                case JMode.Tunnel:
                    this.DisplayName = GARRINIX.Properties.Resources.TunnelMode;
                    this.Description = GARRINIX.Properties.Resources.TunnelModeDescription;
                    break;
                // Any JMode member without a case here, including any new enum member, makes
                // construction throw ArgumentOutOfRangeException, so each mode needs its own case
                // and resource strings.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Never changes after construction; the label and description above are derived from it
        /// only once.
        /// </summary>
        public JMode Value => _value;
    }
}
