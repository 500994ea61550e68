/*
 * Converts values of the ReceiverUpdateRates enum to and from a command string, a period in
 * milliseconds and a frequency in hertz. FiveSeconds stands for one update every 5 seconds, which
 * is 0.2 Hz and 5000 ms. The converters from the enum throw ArgumentOutOfRangeException for any
 * value they do not list. The two converters that produce the enum map any input onto a listed
 * value by threshold bands.
 */
using System;

namespace GARRINIX.Devices
{
    public static class ReceiverUpdateRateExtensions
    {
        /// <summary>
        /// FiveSeconds is written as ".2", so each string gives the rate in hertz rather than the
        /// period.
        /// </summary>
        public static string AsHemisphereString(this ReceiverUpdateRates rate)
        {
            switch (rate)
            {
                case ReceiverUpdateRates.Zero:
                    return "0";
                case ReceiverUpdateRates.One:
                    return "1";
                case ReceiverUpdateRates.Two:
                    return "2";
                case ReceiverUpdateRates.Four:
                    return "4";
                case ReceiverUpdateRates.Five:
                    return "5";
                case ReceiverUpdateRates.Ten:
                    return "10";
                case ReceiverUpdateRates.Twenty:
                    return "20";
                case ReceiverUpdateRates.FiveSeconds:
                    return ".2";
                default:
                    throw new ArgumentOutOfRangeException(nameof(rate), rate, null);
            }
        }

        public static ReceiverUpdateRates ToUpdateRate(this double updateRate)
        {
            // The thresholds are checked from highest to lowest, so each rate rounds down to the
            // nearest listed band: 7.5 gives Five, 4 gives Two, and 0.2 gives One. Four and
            // FiveSeconds are never returned.
            if (updateRate >= 20)
                return ReceiverUpdateRates.Twenty;
            if (updateRate >= 10)
                return ReceiverUpdateRates.Ten;
            if (updateRate >= 5)
                return ReceiverUpdateRates.Five;
            if (updateRate >= 2)
                return ReceiverUpdateRates.Two;
            if (updateRate >= .1)
                return ReceiverUpdateRates.One;
            // Anything below 0.1 ends up here, including negative values and NaN, because every
            // comparison with NaN is false.
            return ReceiverUpdateRates.Zero;
        }

        public static int ToMilliseconds(this ReceiverUpdateRates rate)
        {
            switch (rate)
            {
                case ReceiverUpdateRates.Zero:
                    // Each period is 1000 divided by the hertz value. Zero maps to 0 to avoid an
                    // infinite period.
                    return 0;
                case ReceiverUpdateRates.One:
                    return 1000;
                case ReceiverUpdateRates.Two:
                    return 500;
                case ReceiverUpdateRates.Four:
                    return 250;
                case ReceiverUpdateRates.Five:
                    return 200;
                case ReceiverUpdateRates.Ten:
                    return 100;
                case ReceiverUpdateRates.Twenty:
                    return 50;
                case ReceiverUpdateRates.FiveSeconds:
                    return 5000;
                default:
                    throw new ArgumentOutOfRangeException(nameof(rate), rate, null);
            }
        }

        public static double ToHz(this ReceiverUpdateRates rate)
        {
            switch (rate)
            {
                case ReceiverUpdateRates.Zero:
                    return 0;
                case ReceiverUpdateRates.One:
                    return 1;
                case ReceiverUpdateRates.Two:
                    return 2;
                case ReceiverUpdateRates.Four:
                    return 4;
                case ReceiverUpdateRates.Five:
                    return 5;
                case ReceiverUpdateRates.Ten:
                    return 10;
                case ReceiverUpdateRates.Twenty:
                    return 20;
                case ReceiverUpdateRates.FiveSeconds:
                    return .2;
                default:
                    throw new ArgumentOutOfRangeException(nameof(rate), rate, null);
            }
        }

        /// <summary>
        /// The bands are (0,50) Twenty, [50,150) Ten, [150,225) Five, [225,350) Four, [350,700)
        /// Two, [700,2000) One, and [2000,10000] FiveSeconds. For example, 300 ms gives Four and
        /// 5000 ms gives FiveSeconds.
        /// </summary>
        public static ReceiverUpdateRates FromMilliseconds(double totalMilliseconds)
        {
            if (totalMilliseconds <= 0)
                return ReceiverUpdateRates.Zero;
            if (totalMilliseconds < 50)
                return ReceiverUpdateRates.Twenty;
            if (totalMilliseconds < 150)
                return ReceiverUpdateRates.Ten;
            if (totalMilliseconds < 225)
                return ReceiverUpdateRates.Five;
            if (totalMilliseconds < 350)
                return ReceiverUpdateRates.Four;
            if (totalMilliseconds < 700)
                return ReceiverUpdateRates.Two;
            if (totalMilliseconds < 2000)
                return ReceiverUpdateRates.One;
            // A period longer than 10 seconds, such as 12000 ms, is treated as no updates at all.
            if (totalMilliseconds > 10000)
                return ReceiverUpdateRates.Zero;
            return ReceiverUpdateRates.FiveSeconds;
        }
    }
}
