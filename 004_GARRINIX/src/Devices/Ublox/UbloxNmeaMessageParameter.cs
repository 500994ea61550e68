/*
 * Builds a checkbox parameter for one u-blox NMEA message. The base gets a null ID and the texts
 * ON and OFF, the display name comes from the enum name, and the description comes from a resource
 * chosen per message.
 */
using System;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// A checkbox bound to one NMEA message, whose label and description are set from that
    /// message.
    /// </summary>
    internal class UbloxNmeaMessageParameter : CheckboxConfigurationParameter
    {
        /// <summary>
        /// Backs Message. Because the base ID is null, this field is the only place this class
        /// keeps which message the checkbox controls.
        /// </summary>
        private readonly UbloxNmeaMessages _message;

        /// <summary>
        /// Only the messages NmeaMessageConfiguration offers have a case; any other throws.
        /// </summary>
        public UbloxNmeaMessageParameter(ReceiverConfiguration parent, UbloxNmeaMessages value)
            : base(parent, null, false, "ON", "OFF")
        {
            _message = value;
            // The enum name in upper case; e.g. Gga gives "GGA".
            DisplayName = value.ToString().ToUpper();

            switch (value)
            {
                case UbloxNmeaMessages.Gga:
                    Description = Resources.GGANmeaDescription;
                    break;
                case UbloxNmeaMessages.Gll:
                    Description = Resources.GllNmeaDescription;
                    break;
                case UbloxNmeaMessages.Gsa:
                    Description = Resources.GSANmeaDescription;
                    break;
                case UbloxNmeaMessages.Gsv:
                    Description = Resources.GSVNmeaDescription;
                    break;
                case UbloxNmeaMessages.Rmc:
                    Description = Resources.RMCNmeaDescription;
                    break;
                case UbloxNmeaMessages.Vtg:
                    Description = Resources.VTGNmeaDescription;
                    break;
                case UbloxNmeaMessages.Gst:
                    Description = Resources.GSTNmeaDescription;
                    break;
                case UbloxNmeaMessages.Zda:
                    Description = Resources.ZDANmeaDescription;
                    break;
                case UbloxNmeaMessages.Gns:
                    Description = Resources.GnsNmeaDescription;
                    break;
                default:
                    // DisplayName is already set when this throws, but the constructor never
                    // completes, so no instance exists for an unlisted message.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        /// <summary>
        /// The message this checkbox controls, fixed at construction.
        /// </summary>
        public UbloxNmeaMessages Message => _message;
    }
}
