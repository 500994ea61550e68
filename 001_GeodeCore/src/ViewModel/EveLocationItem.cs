/*
 * Shows the estimated vertical error of each incoming GNSS position in feet or meters, following
 * the current unit system. Values are formatted with the horizontal error item's GetDisplayValue,
 * so tiny values show as a "less than" text. A stopwatch restarted on each shown value lets a
 * missing estimate keep the old reading for up to one second before showing "not available".
 */
using System;
using System.Diagnostics;

using Geode.Core.Model;
using Geode.Core.Properties;

using SELVEREN.Common.Core.Units;
using SELVEREN.Common.Logging;
using SELVEREN.Common.Units;
using GARRINIX.Positioning;

namespace Geode.Core.ViewModel
{
    public class EveLocationItem : LocationItemViewModel
    {
        #region Fields

        /// <summary>
        /// Restarted whenever a vertical error is shown; measures how long the current value has
        /// been on screen.
        /// </summary>
        private readonly Stopwatch _estimateAge = new Stopwatch();

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EveLocationItem"/> class.
        /// </summary>
        public EveLocationItem(GARRINIX.Devices.IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId) :
            base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Resources.EstimatedVerticalError;
        }


        protected override void Update(GnssPosition position)
        {
            // Position.Accuracy is checked for null before it is dereferenced.
            if (position != null && position.Accuracy != null && position.Accuracy.EstimatedVerticalError.HasValue)
            {
                _estimateAge.Restart();
                switch (Settings.CurrentUnits)
                {
                    case UnitSystem.English:
                        // The estimate is in meters and is converted to feet here, for example 2 m
                        // becomes about 6.56 ft.
                        var value = new UnitValue(position.Accuracy.EstimatedVerticalError.Value, Unit.Meter);
                        value = value.ConvertTo(Unit.Feet);
                        Data = EheLocationItem.GetDisplayValue(value.ToDouble());
                        Units = Unit.Feet.LongDisplay;
                        break;

                    case UnitSystem.Metric:
                        Data = EheLocationItem.GetDisplayValue(position.Accuracy.EstimatedVerticalError.Value);
                        Units = Unit.Meter.LongDisplay;
                        break;

                    default:
                        // Any unit system other than English or Metric throws instead of showing a
                        // value.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // A null position, null accuracy or missing estimate keeps the previous value
                // unless it is empty or more than 1000 ms old.
                if (string.IsNullOrWhiteSpace(Data) || _estimateAge.ElapsedMilliseconds > 1000)
                {
                    Data = Resources.NA;
                }
            }
        }
    }
}
