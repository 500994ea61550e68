using System;

using GARRINIX.Positioning;

namespace GARRINIX.Nmea
{
    /// <summary>
    /// Recommended minimum specific GPS data.
    /// </summary>
    public sealed class NmeaStringRmc : NmeaString
    {
        /// <summary>
        /// Course Over Ground - degrees True
        /// </summary>
        public double? CourseOverGround { get; private set; }

        /// <summary>
        /// UTC date of the position
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// EastWestIndicator E or W
        /// </summary>
        public Direction EastWestIndicator { get; private set; }

        /// <summary>
        /// Latitude in DD.DDDDD format
        /// </summary>
        public string Latitude { get; private set; }

        /// <summary>
        /// Longitude in DDD.DDDDD format
        /// </summary>
        public string Longitude { get; private set; }

        /// <summary>
        /// Magnetic variation in degrees
        /// </summary>
        public double? MagneticVariation { get; private set; }

        /// <summary>
        /// NorthSouthIndicator N or S
        /// </summary>
        public Direction NorthSouthIndicator { get; private set; }

        /// <summary>
        /// Speed over ground in knots
        /// </summary>
        public double? SpeedOverGround { get; private set; }

        /// <summary>
        /// UTC Time of position - HHMMSS.SS
        /// </summary>
        public DateTime? UtcTime { get; private set; }

        protected override void ParseData(string[] data)
        {
            // Nothing is read unless at least 9 fields are present. Index 1 is not read; the
            // position starts at index 2.
            if (data.Length >= 9)
            {
                UtcTime = GetUtcTime(data[0]);
                Latitude = data[2];
                NorthSouthIndicator = GetDirection(data[3]);
                Longitude = data[4];
                EastWestIndicator = GetDirection(data[5]);
                SpeedOverGround = GetDouble(data[6]);
				CourseOverGround = GetDouble(data[7]);
                // The date comes from index 8 and is a non-nullable DateTime, unlike UtcTime.
                Date = GetDateTime(data[8]);
				// Without a tenth field the variation is 0.0 rather than null. Only the value at
				// index 9 is read.
				MagneticVariation = data.Length >= 10 ? GetDouble(data[9]) : 0.0;
            }
        }

        public NmeaStringRmc(string talker, string message, string data, int checksum)
            : base(talker, message, data, checksum)
        {
        }
    }
}
