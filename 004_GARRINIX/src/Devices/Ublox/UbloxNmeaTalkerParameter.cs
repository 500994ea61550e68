/*
 * Pick-list parameter over NmeaTalkerIds, used by the talker configuration. Its overrides decide
 * which IDs are eligible (Auto, Gp and Gn), give resource descriptions for those three, and turn
 * each ID into display text. An enum value outside the six handled cases throws in the eligibility
 * and display overrides.
 */
using System;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    public class UbloxNmeaTalkerParameter : EnumPickListConfigurationParameter<NmeaTalkerIds>
    {
        public UbloxNmeaTalkerParameter (ReceiverConfiguration parent) 
            : base(parent)
        {
        }

        protected override bool IsEligible(PickListItem value, NmeaTalkerIds enumValue)
        {
            // Gl, Ga and Gb have display text but are reported as not eligible here.
            switch (enumValue)
            {
                case NmeaTalkerIds.Auto:
                    return true;
                case NmeaTalkerIds.Gp:
                    return true;
                case NmeaTalkerIds.Gl:
                    return false;
                case NmeaTalkerIds.Gn:
                    return true;
                case NmeaTalkerIds.Ga:
                    return false;
                case NmeaTalkerIds.Gb:
                    return false;
                default:
                    // Any value other than the six named IDs throws instead of being treated as
                    // ineligible.
                    throw new ArgumentOutOfRangeException("enumValue", enumValue, null);
            }
        }

        protected override string GetDescription(NmeaTalkerIds value)
        {
            switch (value)
            {
                case NmeaTalkerIds.Auto:
                    return Resources.AutoTalkerIdDescription;
                case NmeaTalkerIds.Gp:
                    return Resources.GPTalkerIdDescription;
                case NmeaTalkerIds.Gn:
                    return Resources.GNTalkerIdDescription;
                // Ineligible IDs, and any unlisted value, get a null description.
                default:
                    return null;
            }
        }

        protected override string GetDisplayValue(NmeaTalkerIds type)
        {
            switch (type)
            {
                // Only Auto comes from resources; every other ID uses a fixed two-letter label.
                case NmeaTalkerIds.Auto:
                    return Resources.Auto;
                case NmeaTalkerIds.Gp:
                    return "GP";
                case NmeaTalkerIds.Gl:
                    return "GL";
                case NmeaTalkerIds.Gn:
                    return "GN";
                case NmeaTalkerIds.Ga:
                    return "GA";
                case NmeaTalkerIds.Gb:
                    return "GB";
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
