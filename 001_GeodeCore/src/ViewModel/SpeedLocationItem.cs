using System;
using Geode.Core.Model;
using Geode.Core.Properties;
using SELVEREN.Common.Core.Units;
using SELVEREN.Common.Logging;
using SELVEREN.Common.Units;
using GARRINIX.Devices;
using GARRINIX.Positioning;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// Info panel row showing the speed over ground in the user's units: km/h or mph, or m/s or
    /// ft/s when UseAlternativeSpeedUnits is set.
    /// </summary>
    public class SpeedLocationItem : LocationItemViewModel
    {
        public SpeedLocationItem(IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId)
            : base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = "Speed";
        }

        protected override void Update(GnssPosition position)
        {
            if (!position.Speed.HasValue)
            {
                // Like the heading, a missing speed keeps the last shown value.
                if (Data == null)
                {
                    Data = Resources.NA;
                }

                return;
            }

            Unit unit;
            switch (Settings.CurrentUnits)
            {
                case UnitSystem.Imperial:
                    unit = Settings.UseAlternativeSpeedUnits ? Unit.FeetPerSecond : Unit.MilesPerHour;
                    break;
                case UnitSystem.Metric:
                    unit = Settings.UseAlternativeSpeedUnits ? Unit.MetersPerSecond : Unit.KilometersPerHour;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Data = position.Speed.Value.ToUnit(unit).ToString(Resources.Float2DecimalPercisionFormat);
            Units = unit.LongDisplay;
        }
    }
}
