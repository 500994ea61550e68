/*
 * Shows the receiver's sea-level altitude as text, in meters or converted to feet by the app's
 * current unit system, and sets the matching unit label.
 */
using Geode.Core.Model;
using Geode.Core.Properties;
using SELVEREN.Common.Logging;
using SELVEREN.Common.Units;
using GARRINIX.Devices;
using GARRINIX.Positioning;
using System;
using Unit = SELVEREN.Common.Units.Unit;

namespace Geode.Core.ViewModel
{
    public class AltitudeLocationItem : LocationItemViewModel
    {
        public AltitudeLocationItem(IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId) : base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Resources.Altitude;
        }

        protected override void Update(GnssPosition position)
        {
            var meters = position.SeaLevelAltitude;

            // Any unit system besides Imperial and Metric throws, so a new system needs its own
            // case here.
            switch (Settings.CurrentUnits)
            {
                case SELVEREN.Common.Core.Units.UnitSystem.Imperial:
                    var feetUnits = new UnitValue(meters, Unit.Meter);

                    // Converted through UnitValue, so the figure comes from the library's
                    // meter-to-feet conversion; e.g. 100 m gives about 328.08 ft before
                    // formatting.
                    Data = feetUnits.ConvertTo(Unit.Feet).ToDouble().ToString(Resources.Float2DecimalPercisionFormat);
                    Units = Unit.Feet.LongDisplay;
                    break;
                case SELVEREN.Common.Core.Units.UnitSystem.Metric:
                    Data = meters.ToString(Resources.Float2DecimalPercisionFormat);
                    Units = Unit.Meter.LongDisplay;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
