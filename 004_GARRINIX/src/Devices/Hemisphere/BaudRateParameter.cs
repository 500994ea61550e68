/*
 * Presents receiver baud rates as a pick list. The unspecified value and 4800 are never offered,
 * every other rate goes through the base eligibility check, and each rate is shown as a number.
 */
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
    internal class BaudRateParameter :
        EnumPickListConfigurationParameter<BaudRate>
    {
        public BaudRateParameter(ReceiverConfiguration parent)
            : base(parent)
        {

        }

        protected override bool IsEligible(PickListItem value, BaudRate enumValue)
        {
            switch(enumValue)
            {
                case BaudRate.Unspecified:
                    return false;
                case BaudRate.B4800:
                    return false;
            }

            return base.IsEligible(value, enumValue);
        }

        /// <summary>
        /// Casting to int shows the enum's underlying number instead of its member name.
        /// </summary>
        protected override string GetDisplayValue(BaudRate type)
        {
            return ((int)type).ToString();
        }
    }
}
