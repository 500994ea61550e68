/*
 * Shows each GNSS position's positional dilution of precision as text formatted with the
 * Float2DecimalPercisionFormat resource.
 */
using SELVEREN.Common.Logging;
using Geode.Core.Model;
using GARRINIX.Positioning;
using GARRINIX.Devices;

namespace Geode.Core.ViewModel
{
    public class PdopLocationItem : LocationItemViewModel
    {
        public PdopLocationItem(IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId) : base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Properties.Resources.PDOP;
        }

        protected override void Update(GnssPosition position)
        {
            // When a position lacks PDOP, the value already shown is kept; NA appears only while
            // Data is still empty.
            if (position.Accuracy == null || !position.Accuracy.PositionalDilution.HasValue)
            {
                if (string.IsNullOrEmpty(Data))
                    Data = Properties.Resources.NA;
            }
            else
                Data = position.Accuracy.PositionalDilution.Value.ToString(Properties.Resources.Float2DecimalPercisionFormat);
        }
    }
}
