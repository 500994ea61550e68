/*
 * Converts battery report rate values to and from a reporting frequency in hertz, and to readable
 * labels. AsHzString writes each rate as one over its period in seconds (TwoSecond gives ".5"),
 * and FromHz maps a frequency back to a rate by testing thresholds from fastest to slowest.
 * AsHzString and ToDisplayString throw ArgumentOutOfRangeException for any value outside their
 * named cases.
 */
using System;

namespace GARRINIX.Devices
{
    public static class BatteryReportRateExtensions
    {
        public static string AsHzString(this BatteryReportRate rate)
        {
            switch (rate)
            {
                case BatteryReportRate.Disabled:
                    return "0";
                case BatteryReportRate.OneSecond:
                    return "1";
                case BatteryReportRate.TwoSecond:
                    return ".5";
                case BatteryReportRate.FiveSecond:
                    return ".2";
                case BatteryReportRate.TenSecond:
                    return ".1";
                case BatteryReportRate.ThirtySecond:
                    return ".033333";
                case BatteryReportRate.Minute:
                    return ".01666";
                default:
                    throw new ArgumentOutOfRangeException(nameof(rate), rate, null);
            }
        }

        /// <summary>
        /// Each threshold sits just below a rate's frequency, so strings from AsHzString parse back
        /// to the same rate: ".2" gives 0.2, which passes .1999 and returns FiveSecond, and
        /// ".01666" passes .01 and returns Minute. Values above 1 clamp to OneSecond. Zero,
        /// negative values and NaN fail every test and return Disabled.
        /// </summary>
        public static BatteryReportRate FromHz(double hz)
        {
            if (hz > .9999)
                return BatteryReportRate.OneSecond;

            if (hz > .4999)
                return BatteryReportRate.TwoSecond;

            if (hz > .1999)
                return BatteryReportRate.FiveSecond;

            if (hz > .0999)
                return BatteryReportRate.TenSecond;

            if (hz > .03)
                return BatteryReportRate.ThirtySecond;

            if (hz > .01)
                return BatteryReportRate.Minute;

            return BatteryReportRate.Disabled;
        }

        public static string ToDisplayString(this BatteryReportRate rate)
        {
            switch (rate)
            {
                case BatteryReportRate.Disabled:
                    return "Disabled";
                case BatteryReportRate.OneSecond:
                    return "One Second";
                case BatteryReportRate.TwoSecond:
                    return "Two Seconds";
                case BatteryReportRate.FiveSecond:
                    return "Five Seconds";
                case BatteryReportRate.TenSecond:
                    return "Ten Seconds";
                case BatteryReportRate.ThirtySecond:
                    return "Thirty Seconds";
                case BatteryReportRate.Minute:
                    return "One Minute";
                default:
                    throw new ArgumentOutOfRangeException(nameof(rate), rate, null);
            }
        }
    }
}
