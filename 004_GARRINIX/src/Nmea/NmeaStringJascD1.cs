using System;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// <para>$PSJTD1,349070,0352,162,PASS,15-10,35,985,AUTO,DISABLE-SELCO</para>
	/// <list type="number">
	/// <item>Second of GPS Week</item>
	/// <item>GPS Week #</item>
	/// <item>Broadcast Frequency</item>
	/// <item>DSP Locked:  M = unlocked, L = locked</item>
	/// <item>Bit Error Rate</item>
	/// <item>AGC Signal Strength</item>
	/// <item>DDS (Doppler offset words)</item>
	/// <item>Doppler</item>
	/// <item>DSP Status</item>
	/// <item>ARM Status</item>
	/// <item>Diff Status: 1 = Disabled;2 = Locked;3 = Unlocked;4 = Passthrough</item>
	/// <item>Navigation Condition:  DISABLE-SELCO | INVALID DGPS REF | INVALID ITEM CFG | SHUTDOWN | FREQ BLOCKED | POSITION |
	/// VELOCITY | CLOCK | REJECTED | FL IMB | BIT CHIRP | BIT FREQ | NAV MODE | BIT PHS | BIT PERD | BIT DSP | BIT TEST</item>
	/// </list>
	/// </summary>
	public class NmeaStringJascD1 : NmeaString
	{
		public DateTime LastUpdated { get; set; }

		public string SecondOfGpsWeek { get; private set; }
		public string NavCondition { get; private set; }
		public int DiffStatus { get; private set; }
		public string ArmStatus { get; private set; }
		public string DspStatus { get; private set; }
		public string Doppler { get; private set; }
		public string Dds { get; private set; }
		public string AgcSignalStrength { get; private set; }
		public int BitErrorRate2 { get; private set; }
		public int BitErrorRate1 { get; private set; }
		public bool DspLocked { get; private set; }
		public string FrequencyInMHz { get; private set; }
		public string GpsWeekNumber { get; private set; }

		/// <summary>
		/// Lower of the two parsed rates; "15-10" gives 10. A part that failed to parse counts as 0
		/// and so becomes the minimum.
		/// </summary>
		public int BestBitErrorRate
		{
			get
			{
				return Math.Min(BitErrorRate1, BitErrorRate2);
			}
		}

		public NmeaStringJascD1(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
		}

		protected override void ParseData(string[] data)
		{
			// Local clock time at parsing, not a time taken from the sentence.
			LastUpdated = DateTime.Now;

			var length = data.Length;

			if (length >= 1)
			{
				SecondOfGpsWeek = data[0];
			}

			if (length >= 2)
			{
				GpsWeekNumber = data[1];
			}

			if (length >= 3)
			{
				FrequencyInMHz = data[2];
			}

			if (length >= 4)
			{
				// True only when the field is exactly "1"; any other text gives false.
				DspLocked = data[3] == "1";
			}

			if (length >= 5)
			{
				// The field holds two rates joined by '-'; for example "15-10" gives 15 and 10. A
				// part that does not parse becomes 0.
				var bers = data[4].Split('-');

				int ber = 0;
				int.TryParse(bers[0], out ber);
				BitErrorRate1 = ber;

				int ber2 = 0;
				if (bers.Length > 1)
				{
					int.TryParse(bers[1], out ber2);
				}
				BitErrorRate2 = ber2;
			}

			if (length >= 6)
			{
				AgcSignalStrength = data[5];
			}

			if (length >= 7)
			{
				Dds = data[6];
			}

			if (length >= 8)
			{
				Doppler = data[7];
			}

			if (length >= 9)
			{
				DspStatus = data[8];
			}

			if (length >= 10)
			{
				ArmStatus = data[9];
			}

			if (length >= 11)
			{
				int dStat = 0;
				// An unparsable status becomes 0, which is outside the documented 1 to 4.
				int.TryParse(data[10], out dStat);
				DiffStatus = dStat;
			}

			if (length >= 12)
			{
				NavCondition = data[11];
			}
		}
	}
}
