using GARRINIX.Positioning;
using System;
using System.Linq;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Represents a GGA (Global Positioning System Fix Data) NMEA sentence.
	/// </summary>
	public class NmeaStringGga : NmeaString
	{
		public NmeaStringGga(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
		}

		/// <summary>
		/// Gets the age in seconds of the correction data. Null if not available.
		/// </summary>
		public double? AgeOfDiffCorr { get; private set; }

		/// <summary>
		/// Gets the reference station ID. Null if not available.
		/// </summary>
		public int? DiffRefStationId { get; private set; }

		/// <summary>
		/// Gets either East or West. Unknown if not recognized.
		/// </summary>
		public Direction EastWestIndicator { get; private set; }

		/// <summary>
		/// Geoidal separation, the difference between the WGS-84 earth ellipsoid and 
		/// the mean-sea-level datum.  Null if not available.
		/// </summary>
		public double? GeoidSeparation { get; private set; }

		/// <summary>
		/// Gets units of measure for the Geoidal Separation.
		/// </summary>
		public NmeaUnit GeoidSeparationUnits { get; private set; }

		/// <summary>
		/// Gets the Horizontal Dilution of Precision value. Null if not available.
		/// </summary>
		public double? Hdop { get; private set; }

		/// <summary>
		/// Gets the latitude of this fix using an NMEA dd string (100.232, ddmm.mmm).
		/// </summary>
		public string Latitude { get; private set; }

		/// <summary>
		/// Gets the longitude of this fix using an NMEA dd string (-100.232, dddmm.mmm).
		/// </summary>
		public string Longitude { get; private set; }

		/// <summary>
		/// Gets the Altitude of the fix above mean-sea-level.
		/// </summary>
		public double MslAltitude { get; private set; }

		/// <summary>
		/// Gets the Units of measure for the Altitude.
		/// </summary>
		public NmeaUnit MslAltitudeUnits { get; private set; }

		/// <summary>
		/// Gets either North or South. Unknown if not recognized.
		/// </summary>
		public Direction NorthSouthIndicator { get; private set; }

		/// <summary>
		/// GPS Quality Indicator
		/// </summary>
		public FixQuality FixQuality { get; private set; }

		/// <summary>
		/// Gets the number of satelites used to calculate fix. Null if there are none.
		/// </summary>
		public int? SatelitesUsed { get; private set; }

		/// <summary>
		/// Gets the time in UTC <see cref="DateTimeKind">coordinated universal time</see> for this fix.
		/// </summary>
		public DateTime? UtcTime { get; private set; }

		/// <summary>
		/// Each field is set only if present, so a short sentence leaves later properties at null
		/// or enum defaults. data[0] is the time, because the message field was already removed.
		/// </summary>
		protected override void ParseData(string[] data)
		{
			var numFields = data.Length;

			if (numFields >= 1)
			{
				UtcTime = GetUtcTime(data[0]);
			}

			if (numFields >= 2)
			{
				// Latitude and Longitude are kept as raw ddmm.mmm text with no sign; the
				// hemisphere comes from the N/S and E/W fields.
				Latitude = data[1];
			}

			if (numFields >= 3)
			{
				NorthSouthIndicator = this.GetDirection(data[2]);
			}

			if (numFields >= 4)
			{
				Longitude = data[3];
			}

			if (numFields >= 5)
			{
				EastWestIndicator = this.GetDirection(data[4]);
			}

			if (numFields >= 6)
			{
				FixQuality = GetFixQuality(data[5]);
			}

			if (numFields >= 7)
			{
				SatelitesUsed = GetInt(data[6]);
			}

			if (numFields >= 8)
			{
				Hdop = GetDouble(data[7]);
			}

			if (numFields >= 9)
            {
                var msl = GetDouble(data[8]);
				// A missing altitude becomes 0, so it cannot be told apart from a real 0 m
				// altitude.
				MslAltitude = msl.HasValue ? msl.Value : 0;
			}

			if (numFields >= 10)
			{
				MslAltitudeUnits = this.GetUnit(data[9]);
			}

			if (numFields >= 11)
			{
				GeoidSeparation = GetDouble(data[10]);
			}

			if (numFields >= 12)
			{
				GeoidSeparationUnits = this.GetUnit(data[11]);
			}

			if (numFields >= 13)
			{
				AgeOfDiffCorr = GetDouble(data[12]);
			}

			if (numFields >= 14)
			{
				DiffRefStationId = GetInt(data[13]);
			}
		}

		/// <summary>
		/// Gets the timestamp from a GGA string. Returns null if it can't find a timestamp.
		/// </summary>
		/// <param name="nmeaString">string to parse</param>
		/// <returns>timestamp from a GGA string.</returns>
		public static DateTime? GetTimestamp(string nmeaString)
		{
			// Assumes a 6-character address and at least 16 characters; a shorter string throws
			// ArgumentOutOfRangeException.
			return GetUtcTime(nmeaString.Substring(7, 9));
		}
	}
}
