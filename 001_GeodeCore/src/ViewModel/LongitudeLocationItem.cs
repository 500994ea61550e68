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
            // The cast assumes the current receiver is an INmeaGnssDevice; any other receiver
            // throws here. Item2 of the result holds the longitude text.
            var formatted = Settings.GnssSettings.GetFormattedPosition(position, ((INmeaGnssDevice)Receiver).NmeaPrecision);
            Data = formatted.Item2;
        }
    }
}
