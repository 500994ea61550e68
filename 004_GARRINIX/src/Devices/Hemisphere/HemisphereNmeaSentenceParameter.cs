/*
 * Makes a checkbox for one Hemisphere NMEA sentence and sets its label and description from the
 * sentence chosen at construction. Configuration pages can read Message back to learn which
 * sentence a checked box controls.
 */
using System;
using GARRINIX.Properties;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
    public class HemisphereNmeaSentenceParameter : CheckboxConfigurationParameter
    {
        /// <summary>
        /// Fixed sentence identity; the checkbox state alone does not say which sentence the box
        /// controls.
        /// </summary>
        private readonly HemisphereNmeaSentences _message;

        /// <summary>
        /// The base gets no display name and an unchecked default; the switch below fills in the
        /// name and description.
        /// </summary>
        public HemisphereNmeaSentenceParameter(ReceiverConfiguration parent, HemisphereNmeaSentences value)
            : base(parent, null, false, "ON", "OFF")
        {
            _message = value;

            // Each supported sentence maps to its three-letter label and a resource description.
            // Any enum value without a case throws ArgumentOutOfRangeException, so a new sentence
            // needs a case here before a checkbox can be built for it.
            switch (value)
            {
                case HemisphereNmeaSentences.Dtm:
                    this.DisplayName = "DTM";
                    this.Description = Resources.DatumReferenceNmeaMessage;
                    break;
                case HemisphereNmeaSentences.Gbs:
                    this.DisplayName = "GBS";
                    this.Description = Resources.GBSNMMEADescription;
                    break;
                case HemisphereNmeaSentences.Gga:
                    this.DisplayName = "GGA";
                    this.Description = Resources.GGANmeaDescription;
                    break;
                case HemisphereNmeaSentences.Gll:
                    this.DisplayName = "GLL";
                    this.Description = Resources.GllNmeaDescription;
                    break;
                case HemisphereNmeaSentences.Gns:
                    this.DisplayName = "GNS";
                    this.Description = Resources.GnsNmeaDescription;
                    break;
                case HemisphereNmeaSentences.Grs:
                    this.DisplayName = "GRS";
                    this.Description = Resources.GrsNmeaDescription;
                    break;
                case HemisphereNmeaSentences.Gsa:
                    this.DisplayName = "GSA";
                    this.Description = Resources.GSANmeaDescription;
                    break;
                case HemisphereNmeaSentences.Gst:
                    this.DisplayName = "GST";
                    this.Description = Resources.GSTNmeaDescription;
                    break;
                case HemisphereNmeaSentences.Gsv:
                    this.DisplayName = "GSV";
                    this.Description = Resources.GSVNmeaDescription;
                    break;
                // D1 is labeled "RD1", and its description is a literal string rather than a
                // resource entry.
                case HemisphereNmeaSentences.D1:
                    this.DisplayName = "RD1";
                    this.Description = "Corrections diagnostic message output";
                    break;
                case HemisphereNmeaSentences.Rmc:
                    this.DisplayName = "RMC";
                    this.Description = Resources.RMCNmeaDescription;
                    break;
                case HemisphereNmeaSentences.Rre:
                    this.DisplayName = "RRE";
                    this.Description = Resources.RRENmeaDescription;
                    break;
                case HemisphereNmeaSentences.Vtg:
                    this.DisplayName = "VTG";
                    this.Description = Resources.VTGNmeaDescription;
                    break;
                case HemisphereNmeaSentences.Zda:
                    this.DisplayName = "ZDA";
                    this.Description = Resources.ZDANmeaDescription;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        /// <summary>
        /// Exposes the sentence so code reading the checkbox can map it back to the receiver
        /// message it enables.
        /// </summary>
        public HemisphereNmeaSentences Message => _message;
    }
}
