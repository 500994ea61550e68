/*
 * A pick list of correction options for CorrectionConfiguration. It offers Auto, SBAS, ATLAS,
 * NTRIP and None, describes each one for the user, and shows each option by its enum member name.
 */
using System;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
    internal class CorrectionsParameter :
        EnumPickListConfigurationParameter<CorrectionOption>
    {
        /// <summary>
        /// Passes a preselected option to the base pick list.
        /// </summary>
        public CorrectionsParameter(ReceiverConfiguration parent,
            CorrectionOption selectedItem)
            : base(parent, selectedItem)
        {

        }

        public CorrectionsParameter(ReceiverConfiguration parent)
            : base(parent)
        {

        }

        /// <summary>
        /// Only the five listed options are offered. Unknown and any other value are excluded
        /// without consulting base.IsEligible.
        /// </summary>
        protected override bool IsEligible(PickListItem value, CorrectionOption enumValue)
        {
            switch (enumValue)
            {
                case CorrectionOption.Auto:
                case CorrectionOption.SBAS:
                case CorrectionOption.ATLAS:
                case CorrectionOption.NTRIP:
                case CorrectionOption.None:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unknown has a description even though it is never offered. Any value without a case
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        protected override string GetDescription(CorrectionOption value)
        {
            switch (value)
            {
                case CorrectionOption.Unknown:
                    return "Unknown";
                case CorrectionOption.Auto:
                    return "Enables use of all supported correction types, with a fallback hierarchy of: \n1. L-band (Atlas)\n2. SBAS\n3. External RTCM\n4. Autonomous";
                case CorrectionOption.SBAS:
                    return "Enables only SBAS correction type. Other supported correction types will not be used.";
                case CorrectionOption.ATLAS:
                    return "Enables only ATLAS correction type. Other supported correction types will not be used.";
                case CorrectionOption.NTRIP:
                    return "Enables CMR, RTCM2, RTCM3, RTCM_23, and ROX correction types. Ntrip must be manually enabled via 'Configurations -> NTRIP Configuration' screen";
                case CorrectionOption.None:
                    return "Disables use of all correction types.";
            }

            throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }

        /// <summary>
        /// The member name is the display text, so ATLAS shows as "ATLAS".
        /// </summary>
        protected override string GetDisplayValue(CorrectionOption type)
        {
            return type.ToString();
        }
    }
}
