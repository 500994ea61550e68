using System;

using GARRINIX.Positioning;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// GlobalPositioningSystemFixData
	/// </summary>
	public class NmeaStringGns : NmeaString
	{
		/// <summary>
		/// Age Of Diff. Corr.
		/// </summary>
		public double? AgeOfDiffCorr {get; private set;}

		/// <summary>
		/// Antenna altitude
		/// </summary>
		public double? AntennaAltitude {get; private set;}

		/// <summary>
		/// Differential reference station ID, 0000 to 1023
		/// </summary>
		public int? DiffRefStationId {get; private set;}

		/// <summary>
		/// East/West
		/// </summary>
		public Direction EastWestIndicator {get; private set;}

		/// <summary>
		/// Second character of the mode field. Stays null when that field has only one character or
		/// is empty.
		/// </summary>
		public char? GlonassMode {get; private set;}


		/// <summary>
		/// Horizontal dilution of precision - meters (antenna height corrected)
		/// </summary>
		public double? Hdop {get; private set;}

		/// <summary>
		/// Latitude string in DD.DDDDDD format
		/// </summary>
		public string Latitude {get; private set;}

		/// <summary>
		/// Longitude string in DDD.DDDDDD format
		/// </summary>
		public string Longitude {get; private set;}

		/// <summary>
		/// North/South
		/// </summary>
		public Direction NorthSouthIndicator {get; private set;}

		/// <summary>
		/// First character of the mode field. Stays null when the field is missing or empty.
		/// </summary>
		public char? GpsMode { get; set; }

		/// <summary>
		/// Number of satellites in use. Does not include an '$' prefix (0-99)
		/// </summary>
		public int? SatsInPosition {get; private set;}

		/// <summary>
		/// UTC time of position
		/// </summary>
		public DateTime? UtcTime {get; private set;}


		/// <summary>
		/// Combined GPS and GLONASS mode indicator: N=no fix, A=Autonomous, D=Differential, P=Precise, R=Real Time
		/// Kinematics, F=RTK Float, E=dead reckoning. first character is GPS mode, 2nd character is GLONASS mode if
		/// 2 are present.
		/// </summary>
		public string RawMode {get; private set;}

		protected override void ParseData(string[] data)
		{
			var length = data.Length;

			if (length >= 1)
			{
				UtcTime = GetUtcTime(data[0]);
			}
			if (length >= 2)
			{
				Latitude = data[1];
			}
			if (length >= 3)
			{
				NorthSouthIndicator = GetDirection(data[2]);
			}
			if (length >= 4)
			{
				Longitude = data[3];
			}
			if (length >= 5)
			{
				EastWestIndicator = GetDirection(data[4]);
			}
			// An empty mode field is skipped so that reading its first character cannot fail.
			// RawMode keeps the whole field; for example "AN" gives GpsMode 'A' and GlonassMode
			// 'N'.
			if (length >= 6 && !String.IsNullOrEmpty(data[5]))
			{
				GpsMode = data[5][0];

                if(data[5].Length >= 2)
                {
                    GlonassMode = data[5][1];
                }
				RawMode = data[5];
			}
			if (length >= 7)
			{
				SatsInPosition = GetInt(data[6]);
			}
			if (length >= 8)
			{
				Hdop = GetDouble(data[7]);
			}
			if (length >= 9)
			{
				AntennaAltitude = GetDouble(data[8]);
			}
			// Index 9 is not read. The age of correction comes from index 10 and the station id
			// from index 11.
			if (length >= 11)
			{
				AgeOfDiffCorr = GetDouble(data[10]);
			}
			if (length >= 12)
			{
				DiffRefStationId = GetInt(data[11]);
			}
		}

		public NmeaStringGns(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
		}
	}
}
