/*
 * A pick list over BatteryReportRate whose items are labelled with ToDisplayString text, offering
 * every value defined in the enum.
 */
using System;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
    public class BatteryReportRateParameter : EnumPickListConfigurationParameter<BatteryReportRate>
    {
        public BatteryReportRateParameter(ReceiverConfiguration parent, BatteryReportRate selectedItem) 
            : base(parent, selectedItem) { }

        public BatteryReportRateParameter(ReceiverConfiguration parent) : base(parent) { }

        protected override string GetDisplayValue(BatteryReportRate type)
        {
            return type.ToDisplayString();
        }

        /// <summary>
        /// The pick-list item is ignored here. Only integers cast to BatteryReportRate that name no
        /// declared member are rejected.
        /// </summary>
        protected override bool IsEligible(PickListItem value, BatteryReportRate enumValue)
        {
            return Enum.IsDefined(typeof(BatteryReportRate), enumValue);
        }
    }
}
