/*
 * Shows the true heading of each GNSS position in degrees with one decimal. When a position has no
 * heading, the last shown value stays, and "not available" is shown only if nothing was shown
 * before.
 */
using Geode.Core.Model;
using Geode.Core.Properties;

using SELVEREN.Common.Logging;
using SELVEREN.Common.Units;
using GARRINIX.Devices;
using GARRINIX.Positioning;

using JetBrains.Annotations;

namespace Geode.Core.ViewModel
{
    public class HeadingLocationItem : LocationItemViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HeadingLocationItem"/> class. 
        /// </summary>
        public HeadingLocationItem(
            [NotNull] IGnssReceiverHost receiverHost,
            [NotNull] AppSettings settings,
            [NotNull] ILogger logger,
            int sortOrderId)
            : base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Resources.Heading;
        }

        #endregion

        #region Methods

        protected override void Update(GnssPosition position)
        {
            if (!position.TrueHeading.HasValue)
            {
                // Keeps the last heading on a missing reading; only a never-set value becomes the
                // not-available text.
                if (Data == null)
                {
                    Data = Resources.NA;
                }

                return;
            }

            // "N1" gives one decimal, for example 123.456 shows as 123.5 using the current
            // culture's separators.
            Data = position.TrueHeading.Value.ToString("N1");
            Units = Unit.Degrees.LongDisplay;
        }

        #endregion
    }
}
