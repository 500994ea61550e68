/*
 * Location row showing longitude. The caption is set once at construction, and each position is
 * formatted using the receiver's NMEA precision.
 */
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Positioning;
using Geode.Core.Model;
using Geode.Core.Properties;

namespace Geode.Core.ViewModel
{
    public class LongitudeLocationItem : LocationItemViewModel
    {
        public LongitudeLocationItem(IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId) :
            base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Resources.Longitude;
        }

        protected override void Update(GnssPosition position)
        {
            // Item2 of the result holds the longitude text.
            var formatted = Settings.GnssSettings.GetFormattedPosition(position, Receiver.NmeaPrecision);
            Data = formatted.Item2;
        }
    }
}
