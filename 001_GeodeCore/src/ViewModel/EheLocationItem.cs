/*
 * Shows the estimated horizontal error of each incoming GNSS position in the current unit system.
 * When the fix-quality entries exist in the GNSS settings it first recalculates the position's
 * estimated errors, then formats the horizontal value. A stopwatch records when a value was last
 * shown, so a missing estimate keeps the old reading for up to one second before showing "not
 * available". GetDisplayValue is shared with the vertical error item.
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
    public class EheLocationItem : LocationItemViewModel
    {
        #region Fields

        /// <summary>
        /// Restarted each time a horizontal error is shown; its elapsed time tells how stale the
        /// displayed value is.
        /// </summary>
        private readonly Stopwatch _estimateAge = new Stopwatch();

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EheLocationItem"/> class.
        /// </summary>
        public EheLocationItem(GARRINIX.Devices.IGnssReceiverHost receiverHost, AppSettings settings, ILogger logger, int sortOrderId) : 
            base(receiverHost, settings, logger, sortOrderId)
        {
            Caption = Resources.EstimatedHorizontalError;
        }

        protected override void Update(GnssPosition position)
        {
            if (position == null)
            {
                return;
            }

            if (Settings.GnssSettings == null)
            {
                Logger.Warn("No GNSS settings found to calculate EHE");
                return;
            }

            if (position.Accuracy == null)
            {
                // Without accuracy data the last shown value stays; the not-available text is only
                // put in place when nothing has been shown yet.
                if (Data == null)
                {
                    Data = Resources.NA;
                }

                return;
            }

            // Both the UERE settings and the EPE sigma must exist for this fix quality before the
            // errors are recalculated; otherwise the position's existing estimate is used as it
            // is.
            if (Settings.GnssSettings.GnssUereSettings.TryGetValue(position.FixQuality, out var uereSettings) &&
                Settings.GnssSettings.GnssEpeSigma.TryGetValue(position.FixQuality, out var epeSigma))
            {
                position.Accuracy.CalculateEstimatedErrors(uereSettings, epeSigma);
                UpdateHorizontalError(position);
            }
            else
            {
                UpdateHorizontalError(position);
            }
        }

        private void UpdateHorizontalError(GnssPosition position)
        {
            if (position.Accuracy.EstimatedHorizontalError.HasValue)
            {
                // Marks the moment a fresh value is shown, which the one-second staleness check
                // below measures from.
                _estimateAge.Restart();
                switch (Settings.CurrentUnits)
                {
                    case UnitSystem.English:
                        var value = new UnitValue(position.Accuracy.EstimatedHorizontalError.Value, Unit.Meter);
                        // Converts from meters, for example 1.5 m gives about 4.92 ft.
                        var inFeet = value.ConvertTo(Unit.Feet).ToDouble();
                        Data = GetDisplayValue(inFeet);
                        Units = Unit.Feet.LongDisplay;
                        break;

                    case UnitSystem.Metric:
                        Data = GetDisplayValue(position.Accuracy.EstimatedHorizontalError.Value);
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
                // A missing estimate keeps the previous value unless it is empty or more than 1000
                // ms old, so brief gaps do not flicker to "not available".
                if (string.IsNullOrWhiteSpace(Data) || _estimateAge.ElapsedMilliseconds > 1000)
                {
                    Data = Resources.NA;
                }
            }
        }

        internal static string GetDisplayValue(double value)
        {
            // Values below 0.01, negatives included, show as "< " followed by 0.01 in the resource
            // format; for example 0.004 shows as "< " and the formatted 0.01.
            if (value < 0.01)
            {
                return "< " + 0.01.ToString(Resources.Float2DecimalPercisionFormat);

            }

            return value.ToString(Resources.Float2DecimalPercisionFormat);
        }
    }
}
