using System;

using GARRINIX.Positioning;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Geographic Position - Latitude/Longitude. This is one of the sentences commonly emitted by GPS units.
	///				<para>$GPGLL,4042.6448,N,07400.3931,W,170338.166,A,A*5B</para>
	/// </summary>
	public sealed class NmeaStringGll : NmeaString
	{
		/// <summary>
		/// East/West indicator E for East or W for West
		/// </summary>
		public Direction EastWestIndicator { get; private set; }

		/// <summary>
		/// Latitude of position
		/// </summary>
		public string Latitude { get; private set; }

		/// <summary>
		/// Longitude of position
		/// </summary>
		public string Longitude { get; private set; }

		/// <summary>
		/// North/South Indicator N for North or S for South
		/// </summary>
		public Direction NorthSouthIndicator { get; private set; }

		/// <summary>
		/// UTC of position - as hhmmss.ss
		/// </summary>
		public DateTime? UtcTime { get; private set; }

		/// <summary>
		/// Fields are read by position, and each one is guarded by the field count, so a short
		/// sentence leaves the later properties unset. Latitude and longitude stay as raw text.
		/// Fields after the time are not read.
		/// </summary>
		protected override void ParseData(string[] data)
		{
			var length = data.Length;

			if (length >= 1)
			{
				Latitude = data[0];
			}
			if (length >= 2)
			{
				NorthSouthIndicator = GetDirection(data[1]);
			}
			if (length >= 3)
			{
				Longitude = data[2];
			}
			if (length >= 4)
			{
				EastWestIndicator = GetDirection(data[3]);
			}
			if (length >= 5)
			{
				UtcTime = GetUtcTime(data[4]);
			}
		}

		public NmeaStringGll(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
		}
	}

}
