using GARRINIX.Positioning;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Track Made Good and Ground Speed.
	/// 		<para>$GPVTG,164.33,T,158.90,M,0.006,N,0.012,K,A*03</para>
	/// </summary>
	public sealed class NmeaStringVtg : NmeaString
	{
		/// <summary>
		/// Course over ground in degrees - magnetic
		/// </summary>
		public double? MagneticCourse { get; private set; }

		/// <summary>
		/// Speed over ground in Kilometers/hour
		/// </summary>
		public double? MetricSpeed { get; private set; }

		/// <summary>
		/// FixQuality enumeration 
		/// </summary>
		public FixQuality FixQuality { get; private set; }

		/// <summary>
		/// Speed over ground in knots
		/// </summary>
		public double? NauticalSpeed { get; private set; }

		/// <summary>
		/// Course over ground in degrees - True
		/// </summary>
		public double? TrueCourse { get; private set; }

		protected override void ParseData(string[] data)
		{
			// Values are at the even indexes 0, 2, 4 and 6. The odd indexes hold unit letters (T,
			// M, N, K in the example above) and are not checked. With fewer than 8 fields all
			// values stay null.
			if (data.Length >= 8)
			{
				TrueCourse = GetDouble(data[0]);
				MagneticCourse = GetDouble(data[2]);
				NauticalSpeed = GetDouble(data[4]);
				MetricSpeed = GetDouble(data[6]);
			}
		}

		public NmeaStringVtg(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
		}
	}
}
