/*
 * A pick list of receiver environments that takes each entry's display name and description from
 * resource strings. Which environments are offered is left to the base class.
 */
using System;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Hemisphere
{
    public class EnvironmentPickList :
        EnumPickListConfigurationParameter<ReceiverEnvironment>
    {
        public EnvironmentPickList(ReceiverConfiguration parent)
            : base(parent)
        {

        }

        /// <summary>
        /// Each of the four environments maps to its resource text, and any other value throws. A
        /// new environment member therefore needs a case here and in GetDescription.
        /// </summary>
        protected override string GetDisplayValue(ReceiverEnvironment type)
        {
            switch(type)
            {
                case ReceiverEnvironment.OpenSky:
                    return Resources.OpenSky;
                case ReceiverEnvironment.Forest:
                    return Resources.Forest;
                case ReceiverEnvironment.Fast:
                    return Resources.Fast;
                case ReceiverEnvironment.Custom:
                    return Resources.Custom;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Uses the same four-way mapping as the display names, but to resource descriptions, and
        /// throws for any other value.
        /// </summary>
        protected override string GetDescription(ReceiverEnvironment value)
        {
            switch(value)
            {
                case ReceiverEnvironment.OpenSky:
                    return Resources.OpenSkyDescription;
                case ReceiverEnvironment.Forest:
                    return Resources.ForestEnvironmentDescription;
                case ReceiverEnvironment.Fast:
                    return Resources.FastDescription;
                case ReceiverEnvironment.Custom:
                    return Resources.CustomEnvironmentDescription;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
