/*
 * A pick list of u-blox platform dynamic models. Each model is labelled and described either from
 * localized resources or from literal English text. Only Portable, Pedestrian and Automotive are
 * eligible; Stationary, Sea and the three airborne models are excluded. The label, description and
 * eligibility overrides each throw ArgumentOutOfRangeException for any UbloxPlatform value they do
 * not list, so a new enum member needs a case in each. SortItems puts Pedestrian first and
 * otherwise keeps the enum's underlying order.
 */
using System;
using System.Collections.Generic;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    internal class UbloxPlatformPickList : EnumPickListConfigurationParameter<UbloxPlatform>
    {
        public UbloxPlatformPickList(ReceiverConfiguration parent) : base(parent)
        {
        }

        protected override void SortItems(List<KeyValuePair<string, UbloxPlatform>> displayValues)
        {
            // When the left item is Pedestrian, -1 puts it first. In every other case, including
            // Pedestrian on the right, the enum values are compared directly.
            displayValues.Sort((pair, pair2) =>
            {
                if (pair.Value == UbloxPlatform.Pedestrian)
                {
                    return -1;
                }
                return pair.Value.CompareTo(pair2.Value);
            });
        }

        protected override string GetDisplayValue(UbloxPlatform type)
        {
            // Portable, Stationary, Pedestrian and Automotive use localized resources, while Sea
            // and the airborne models use fixed English labels.
            switch (type)
            {
                case UbloxPlatform.Portable:
                    return Resources.Portable;
                case UbloxPlatform.Stationary:
                    return Resources.Stationary;
                case UbloxPlatform.Pedestrian:
                    return Resources.Pedestrian;
                case UbloxPlatform.Automotive:
                    return Resources.Automotive;
                case UbloxPlatform.Sea:
                    return "Sea";
                case UbloxPlatform.Airborne1G:
                    return "Air 1G";
                case UbloxPlatform.Airborne2G:
                    return "Air 2G";
                case UbloxPlatform.Airborne4G:
                    return "Air 4G";
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        protected override bool IsEligible(PickListItem value, UbloxPlatform enumValue)
        {
            // The default placed before the last cases still catches only unlisted values, because
            // case order in a C# switch does not affect matching.
            switch (enumValue)
            {
                case UbloxPlatform.Stationary:
                case UbloxPlatform.Sea:
                case UbloxPlatform.Airborne1G:
                case UbloxPlatform.Airborne2G:
                case UbloxPlatform.Airborne4G:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(enumValue), enumValue, null);
                case UbloxPlatform.Portable:
                case UbloxPlatform.Pedestrian:
                case UbloxPlatform.Automotive:
                    return true;
            }
        }

        protected override string GetDescription(UbloxPlatform value)
        {
            // As with the labels, only the first four models take their text from resources.
            switch (value)
            {
                case UbloxPlatform.Portable:
                    return Resources.PortableDescription;
                case UbloxPlatform.Stationary:
                    return Resources.StationaryDescription;
                case UbloxPlatform.Pedestrian:
                    return Resources.PedestrianDescription;
                case UbloxPlatform.Automotive:
                    return Resources.AutomotiveDescription;
                case UbloxPlatform.Sea:
                    return
                        "Recommended for applications at sea, with zero vertical velocity. Zero vertical velocity assumed.Sea level assumed.";
                case UbloxPlatform.Airborne1G:
                    return
                        "Used for applications with a higher dynamic range and greater vertical acceleration than a passenger car. No 2D position fixes supported.";
                case UbloxPlatform.Airborne2G:
                    return
                        "Recommended for typical airborne environments. No 2D position fixes supported.";
                case UbloxPlatform.Airborne4G:
                    return
                        "Only recommended for extremely dynamic environments. No 2D position fixes supported.";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
