/*
 * Shows the latitude of each GNSS position, formatted by the GNSS settings using the receiver's
 * NMEA precision.
 */
using Geode.Core.Model;
using Geode.Core.Properties;

using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Positioning;

using JetBrains.Annotations;

namespace Geode.Core.ViewModel
{
    public class LatitudeLocationItem : LocationItemViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LatitudeLocationItem"/> class. 
        /// </summary>
        public LatitudeLocationItem([NotNull] IGnssReceiverHost receiverHost, [NotNull] AppSettings settings, [NotNull] ILogger logger, int sortOrderId)
            : base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Resources.Latitude;
        }

        #endregion

        #region Methods

        protected override void Update(GnssPosition position)
        {
            // This throws if the GNSS settings are missing.
            var formatted = Settings.GnssSettings.GetFormattedPosition(position, Receiver.NmeaPrecision);
            // Only the first element of the formatted result is shown; Units is not set by this
            // item.
            Data = formatted.Item1;
        }

        #endregion
    }
}
