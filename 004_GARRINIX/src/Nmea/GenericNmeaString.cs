/*
 * Holds a sentence's talker, message, data and checksum without field parsing; calling ParseData
 * throws InvalidOperationException.
 */
using System;

namespace GARRINIX.Nmea
{
	public class GenericNmeaString : NmeaString
	{
		public GenericNmeaString(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
		}

		protected override void ParseData(string[] data)
		{
			throw new InvalidOperationException();
		}
	}
}
