/*
 * Converts between position-format pattern strings and an enum of three coordinate styles.
 * FromString classifies any string loosely by its letters, while ToPositionFormatString returns
 * the fixed pattern for each value, so each pattern constant maps back to its own enum value.
 */
using System;

namespace Geode.Core.Model
{
    public static class PositionFormat
    {
        public const string DecimalDegrees = "DD.DDDDDDDD";

        public const string DegreesMinutes = "DD MM.MMMMMMM";

        public const string DegreesMinutesSeconds = "DD MM SS.SSSSSS";

        public static PositionFormatEnum FromString(string format)
        {
            format = format.ToUpper();

            // Seconds is tested before minutes because a seconds pattern also contains M; e.g. "dd
            // mm ss.s" becomes "DD MM SS.S" and yields DegreesMinutesSeconds. A string with
            // neither letter yields DecimalDegrees, and null throws at ToUpper.
            if (format.Contains("S"))
            {
                return PositionFormatEnum.DegreesMinutesSeconds;
            }

            if (format.Contains("M"))
            {
                return PositionFormatEnum.DegreesMinutes;
            }

            return PositionFormatEnum.DecimalDegrees;
        }

        public static string ToPositionFormatString(this PositionFormatEnum value)
        {
            switch (value)
            {
                case PositionFormatEnum.DecimalDegrees:
                    return DecimalDegrees;
                case PositionFormatEnum.DegreesMinutes:
                    return DegreesMinutes;
                case PositionFormatEnum.DegreesMinutesSeconds:
                    return DegreesMinutesSeconds;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        public enum PositionFormatEnum
        {
            DecimalDegrees, DegreesMinutes, DegreesMinutesSeconds
        }
    }
}
