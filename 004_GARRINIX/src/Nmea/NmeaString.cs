using GARRINIX.Positioning;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Represents a nmea string;
	/// </summary>
	public abstract class NmeaString
    {
        protected NmeaString(string talker, string message, string data, int checksum)
		{
			Talker = talker;
			Message = message;
			Data = data;
			Checksum = checksum;
		}

		/// <summary>
		/// Covers the characters around the data: "$", 2 talker, 3 message, "," and "*hh" make 10.
		/// Data then starts at 7 with length Length-10. For example, "$GPGGA,1*hh" has length 11,
		/// so data is "1".
		/// </summary>
		private const int CruftLength = 10;

		/// <summary>
		/// Parses the data fields of the sentence.
		/// </summary>
		protected abstract void ParseData(string[] data);

		/// <summary>
		/// Gets the checksum.
		/// </summary>
		public int Checksum { get; private set; }

		/// <summary>
		/// Gets the data.
		/// </summary>
		public string Data { get; private set; }

		/// <summary>
		/// Gets the message.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Gets the raw string this object was constructed from
		/// </summary>
		public string RawString { get; internal set; }

		/// <summary>
		/// Gets the talker.
		/// </summary>
		public string Talker { get; private set; }

        /// <summary>
        /// Get converted values of an object
        /// </summary>
        /// <typeparam name="T">dynamic type</typeparam>
        /// <param name="data">pass data from object that start by $</param>
        /// <param name="index">index of data object</param>
        /// <param name="converterFunc">define how the value could be converted to</param>
        /// <returns></returns>
        public T GetFieldValue<T>(string[] data, int index, Func<string, T> converterFunc)
        {
            //Skip the first item which contains message type cruft.
            if (index < 1 || index >= data.Length)
            {
                return default;
            }

            return converterFunc(data[index]);
        }

		/// <summary>
		/// Gets the message (the actual message i.e. "GGA", not EI) from the NMEA sentence
		/// </summary>
		/// <param name="nmeaString">Raw Nmea string</param>
		public static string GetMessage(string nmeaString)
		{
			if (nmeaString == null) { return null; }

			var firstComma = nmeaString.IndexOf(",", StringComparison.Ordinal);

			// Standard sentences have their first comma at index 6, so the 3 characters after the
			// "$" and 2-letter talker form the message.
			if (nmeaString.Length > 5 && firstComma > 5)
			{
				return nmeaString.Substring(3, 3);
			}
			if (nmeaString.Contains("$GP") && nmeaString.Contains(","))
			{
				return nmeaString.Replace("$GP", string.Empty).Split(',').FirstOrDefault();
			}

			return nmeaString.Replace("$", string.Empty).Split(',').FirstOrDefault();
		}

		/// <summary>
		/// Calculates whether or not the specified string has a valid checksum.
		/// </summary>
		/// <param name="nmeaString">String to check.</param>
		/// <returns>True of the provided string has a valid checksum, otherwise false.</returns>
		public static bool HasValidChecksum(string nmeaString)
		{
			int checksum;

            // Takes the last two characters as a hex checksum; one that does not parse (trailing
            // whitespace, a garbled digit) is not valid.
            if (!int.TryParse($"{ nmeaString.Substring(nmeaString.Length - 2, 2)}", NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out checksum))
			{
				return false;
			}

			if (CalculateChecksum(nmeaString) != checksum)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines if the data represented by the nmeaString is a nmea string.
		/// </summary>
		public static bool IsNmeaString(string nmeaString, out bool skipChecksum)
		{
			skipChecksum = false;

			if (string.IsNullOrEmpty(nmeaString))
			{
				return false;
			}

            // Standard form: "$", a 5-character address, a comma at index 6, and "*" 3 or 4
            // characters from the end. The 4 case allows one trailing character, such as a CR.
            if (nmeaString.StartsWith("$") &&
                    nmeaString.IndexOf(',') == 6 &&
                    (nmeaString.IndexOf('*') == nmeaString.Length - 3 || nmeaString.IndexOf('*') == nmeaString.Length - 4))
            {
                return true;
            }
            if (nmeaString.StartsWith("$P") && nmeaString.IndexOf('*') == nmeaString.Length - 3)
            {
                return true;
            }
            // RD1 sentences are accepted without the checksum being checked.
            if (nmeaString.StartsWith("$RD1"))
            {
                skipChecksum = true;
                return true;
            }

            return false;
		}

		/// <summary>
		/// Attempts to parse the NMEA sentence into a NmeaString object.
		/// </summary>
		/// <param name="nmeaString">NMEA Sentence to parse</param>
		/// <param name="parsedNmeaString">NmeaString object to return</param>
		/// <returns>True if the parsing was successful.</returns>
		public static bool TryParseString(string nmeaString, out NmeaString parsedNmeaString, bool skipChecksum = false)
		{
			return TryParseString<NmeaString>(nmeaString, out parsedNmeaString, skipChecksum);
		}

		/// <summary>
		/// Attempts to parse the NMEA sentence into a specified NmeaString object.
		/// </summary>
		/// <param name="nmeaString">NMEA Sentence to parse</param>
		/// <param name="parsedString">NmeaString object to return</param>
		/// <returns>True if the parsing was successful.</returns>
		public static bool TryParseString<T>(string nmeaString, out T parsedString, bool skipChecksum = false) where T : NmeaString
		{
			// A string too short to split, or whose checksum field cannot be parsed, gives false
			// before any type check.
			Tuple<string, string, string, int> components;
			try
			{
				components = GetStringComponents(nmeaString, skipChecksum);
			}
			catch (ArgumentException)
			{
				parsedString = null;
				return false;
			}
			NmeaString parsed;

			if (!IsMatchingStringType<T>(components.Item2))
			{
				bool skip;
				// When the type is not a match, only requests for the base or generic type get a
				// fallback. That fallback is used only if the string also passes IsNmeaString.
				if (typeof(T) == typeof(NmeaString) || typeof(T) == typeof(GenericNmeaString))
				{
                    if (IsNmeaString(nmeaString, out skip))
                    {
                        GenericNmeaString generic = new GenericNmeaString(components.Item1, components.Item2, components.Item3, components.Item4);
                        parsedString = generic as T;
                        return true;
                    }
				}

				parsedString = null;
				return false;
			}

			switch (components.Item2)
			{
				case "GGA":
					parsed = new NmeaStringGga(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
				case "GLL":
					parsed = new NmeaStringGll(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
				case "VTG":
					parsed = new NmeaStringVtg(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
				case "RMC":
					parsed = new NmeaStringRmc(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
				case "GSA":
					parsed = new NmeaStringGsa(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
				case "GSV":
					parsed = new NmeaStringGsv(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
				case "GBS":
					parsed = new NmeaStringGbs(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
				case "GST":
					parsed = new NmeaStringGst(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
				case "RRE":
					parsed = new NmeaStringRre(components.Item1, components.Item2, components.Item3, components.Item4);
					break;
                case "GNS":
                    parsed = new NmeaStringGns(components.Item1, components.Item2, components.Item3, components.Item4);
                    break;
                case "PJSI":
                    parsed = new NmeaStringPjsi(components.Item1, components.Item2, components.Item3, components.Item4);
                    break;
                case "RD1":
                    parsed = new NmeaStringJascD1(components.Item1, components.Item2, components.Item3, components.Item4);
                    break;
                default:
					if (typeof(T) == typeof(NmeaString) || typeof(T) == typeof(GenericNmeaString))
					{
                        GenericNmeaString generic = new GenericNmeaString(components.Item1, components.Item2, components.Item3, components.Item4);
                        parsedString = generic as T;
                        return true;
                    }

					parsedString = null;
					return false;
			}

			// Any exception from the per-type field parsing becomes a false result rather than
			// propagating.
			try
			{
				parsed.RawString = nmeaString;
				parsed.ParseData(components.Item3.Split(','));
				parsedString = parsed as T;
				return true;
			}
			catch
			{
				parsedString = null;
				return false;
			}
		}

		protected static DateTime GetDateTime(string dateString)
		{
			if (dateString.Length == 6)
			{
				var day = int.Parse(dateString.Substring(0, 2), CultureInfo.InvariantCulture);
				var month = int.Parse(dateString.Substring(2, 2), CultureInfo.InvariantCulture);
				var year = int.Parse(dateString.Substring(4, 2), CultureInfo.InvariantCulture);
				// Two-digit years: 41 to 99 become 1941 to 1999, and 00 to 40 become 2000 to 2040.
				// A string that is not 6 characters gives default(DateTime).
				if (year > 40)
				{
					year += 1900;
				}
				else
				{
					year += 2000;
				}

				return new DateTime(year, month, day);
			}

			return default;
		}
		
		protected static DateTime? GetUtcTime(string timeString)
		{
			var parsedDate = InternalGetUtcTime(timeString);
			//Atlas firmware regression bug: if a timestamp is ~1m old, there is a chance that the date was captured on a boundry
			//Between midnight and the time the message was processed, causing it to be displayed incorrectly
			//Remedy for this mess: If the old time's day value does not equal the current UTC value, replace it with the current time
			//We also drastically increase accuracy as a side-effect
			if (parsedDate.HasValue)
				if (parsedDate.Value.Day != DateTime.UtcNow.Day)
					return new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, parsedDate.Value.Hour, parsedDate.Value.Minute, parsedDate.Value.Second, parsedDate.Value.Millisecond, DateTimeKind.Utc);

			return parsedDate;
		}

		static DateTime? InternalGetUtcTime(string timeString)
		{
			if (string.IsNullOrEmpty(timeString))
			{
				return null;
			}

			// Time formats are tried from most to least common. AssumeUniversal plus
			// ToUniversalTime keeps the result in UTC, with today's date.
			timeString = timeString.Trim(',');

			if (DateTime.TryParseExact(timeString, "HHmmss.ff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime ts1))
			{
				return ts1.ToUniversalTime();
			}
			if (DateTime.TryParseExact(timeString, "HHmmss.f", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime ts2))
			{
				return ts2.ToUniversalTime();
			}
			if (DateTime.TryParseExact(timeString, "HHmmss.fff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime ts3))
			{
				return ts3.ToUniversalTime();
			}
			if (DateTime.TryParseExact(timeString, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime ts4))
			{
				return ts4.ToUniversalTime();
			}

			// A string still holding later fields is cut to its first non-empty field and parsed
			// again.
			if (timeString.Contains(","))
			{
				timeString = timeString.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
				return InternalGetUtcTime(timeString);
			}

			// The manual fallback stamps DateTime.Now's local date and gives Kind Unspecified,
			// unlike the UTC results above. A fraction part is read as whole milliseconds, so ".5"
			// gives 5 ms.
			var now = DateTime.Now;

			var values = timeString.Split('.');
			int hour, minute, second = 0;
			if (values.Length >= 1)
			{
				if (values[0].Length >= 6)
				{
					try
					{
						hour = int.Parse(values[0].Substring(0, 2));
						minute = int.Parse(values[0].Substring(2, 2));
						second = int.Parse(values[0].Substring(4, 2));
					}
					catch (FormatException)
					{
						return null;
					}
				}
				else
				{
					return default;
				}
			}
			else
			{
				return default;
			}

			int milliseconds = 0;
			if (values.Length >= 2)
			{
				try
				{
					milliseconds = int.Parse(values[1]);
				}
				catch (FormatException)
				{
				}
			}

			return new DateTime(now.Year, now.Month, now.Day, hour, minute, second, milliseconds);
		}

		protected Direction GetDirection(string directionString)
		{
			if ("N".Equals(directionString))
			{
				return Direction.North;
			}

			if ("E".Equals(directionString))
			{
				return Direction.East;
			}

			if ("S".Equals(directionString))
			{
				return Direction.South;
			}

			if ("W".Equals(directionString))
			{
				return Direction.West;
			}

			return Direction.Unknown;
		}

		protected double? GetDouble(string doubleString)
		{
			if (doubleString == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(doubleString.Trim()))
			{
				return null;
			}

			double parsedDouble;
			if (double.TryParse(doubleString, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedDouble))
			{
				return parsedDouble;
			}

			return null;
		}

		protected int? GetInt(string integerString)
		{
			if (integerString == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(integerString.Trim()))
			{
				return null;
			}

			int parsedInteger;
			// Unparseable text yields 0 here, not null, because the TryParse result is ignored.
			int.TryParse(integerString, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedInteger);
			return parsedInteger;
		}

		protected SatelliteSelection GetMode1(string mode1String)
		{
			if ("M".Equals(mode1String))
			{
				return Nmea.SatelliteSelection.Manual;
			}

			return Nmea.SatelliteSelection.Automatic;
		}

		protected FixType GetMode2(string mode2String)
		{
			if ("1".Equals(mode2String))
			{
				return FixType.NotAvailable;
			}

			if ("2".Equals(mode2String))
			{
				return FixType.TwoDimensional;
			}

			if ("3".Equals(mode2String))
			{
				return FixType.ThreeDimensional;
			}

			return FixType.Unknown;
		}

		protected FixQuality GetFixQuality(string fixIndicatorString)
		{
			// A null or blank field passes null, which Enum.ToObject rejects with an exception.
			// TryParseString catches that exception.
			return (FixQuality)Enum.ToObject(typeof(FixQuality), GetInt(fixIndicatorString));
		}

		protected NmeaUnit GetUnit(string unitString)
		{
			if ("M".Equals(unitString))
			{
				return NmeaUnit.Meters;
			}

			if ("F".Equals(unitString))
			{
				return NmeaUnit.Feet;
			}

			return NmeaUnit.Unknown;
		}

		/// <summary>
		/// Calculates the checksum of the specified NMEA string.
		/// </summary>
		public static int CalculateChecksum(string nmeaString)
		{
			// XOR of every character between "$" and "*". The "$" is skipped wherever it appears,
			// and Convert.ToByte throws on characters above 255.
			int checksum = 0;

			foreach (char character in nmeaString)
			{
				if (character == '$')
				{
					continue;
				}

				if (character == '*')
				{
					break;
				}
				checksum ^= Convert.ToByte(character);
			}

			return checksum;
		}

		/// <summary>
		/// Splits a NMEA string into it's components:
		/// 1. Talker
		/// 2. Message
		/// 3. Data
		/// 4. Checksum
		/// </summary>
		/// <param name="nmeaString"></param>
		/// <returns></returns>
		static Tuple<string, string, string, int> GetStringComponents(string nmeaString, bool skipChecksum = false)
		{
			string talker = "";
			string message = "";
			string data = "";

			string prefix = nmeaString.Substring(0, 2).ToLower();
			// Sentences starting with $P or $R, checked without regard to case, take the whole
			// first field minus the "$" as the message. For example, "$PJSI" gives "PJSI", and the
			// talker keeps the "$".
			if (prefix == "$p" || prefix == "$r")
			{
				//Non-NMEA proprietary sentences begin with $P then talker ID.
				var fields = nmeaString.Split(',');
				talker = nmeaString.Substring(0, 2);
				message = nmeaString.Substring(1, fields[0].Length - 1);

				for (int i = 1; i < fields.Length; i++)
				{
					string delimitter = ",";
					if(fields.Length - 1 == i)
                    {
						delimitter = "";
                    }
					data += fields[i]  + delimitter;
                }

				// Data is rejoined without the final comma, and the trailing "*hh" (3 characters),
				// with any white space after it, is then cut off.
				data = data.Contains("*") ? data.Remove(data.TrimEnd().Length - 3) : data;
			}
			else
			{
				talker = nmeaString.Substring(1, 2);
				message = nmeaString.Substring(3, 3);
				// Using skipChecksum widens the data by 2 characters, to the string's end minus
				// "*"; trailing white space such as a line end is not counted, and a string
				// shorter than 10 characters throws.
				data = nmeaString.Substring(7, nmeaString.TrimEnd().Length - CruftLength + (skipChecksum ? 2 : 0));
			}

			int checksum;
			string checksumString = nmeaString.Substring(nmeaString.Length - 2, 2);
			if (!int.TryParse($"{ checksumString}", NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out checksum))
			{
				// Retries on the trimmed length to allow trailing whitespace. With skipChecksum a
				// failed parse leaves checksum 0 and does not throw.
				checksumString = nmeaString.Substring(nmeaString.Trim().Length - 2, 2);
				if (!skipChecksum && !int.TryParse($"{ checksumString}", NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out checksum))
				{
					throw new ArgumentException(Properties.Resources.NmeaString_ChecksumCannotBeParsed);
				}
			}

			return Tuple.Create(talker, message, data, checksum);
		}

		/// <summary>
		/// Determines if the specified message can be converted to a type based on T
		/// </summary>
		/// <typeparam name="T">Type to check.</typeparam>
		/// <param name="message">Message to check.</param>
		/// <returns>True if the specifeid message can be converted to the specified T type.</returns>
		public static bool IsMatchingStringType<T>(string message) where T : NmeaString
		{
			Type requestedStringType = typeof(T);
			TypeInfo messageType = requestedStringType.GetTypeInfo();

			switch (message)
			{
				case "GGA":
					// Matches when T is the exact type or any base of it, so requesting NmeaString
					// accepts every known sentence.
					return requestedStringType == typeof(NmeaStringGga) || messageType.IsAssignableFrom(typeof(NmeaStringGga));
				case "GLL":
					return requestedStringType == typeof(NmeaStringGll) || messageType.IsAssignableFrom(typeof(NmeaStringGll));
				case "VTG":
					return requestedStringType == typeof(NmeaStringVtg) || messageType.IsAssignableFrom(typeof(NmeaStringVtg));
				case "RMC":
					return requestedStringType == typeof(NmeaStringRmc) || messageType.IsAssignableFrom(typeof(NmeaStringRmc));
				case "GSA":
					return requestedStringType == typeof(NmeaStringGsa) || messageType.IsAssignableFrom(typeof(NmeaStringGsa));
				case "GSV":
					return requestedStringType == typeof(NmeaStringGsv) || messageType.IsAssignableFrom(typeof(NmeaStringGsv));
				case "GBS":
					return requestedStringType == typeof(NmeaStringGbs) || messageType.IsAssignableFrom(typeof(NmeaStringGbs));
				case "RRE":
					return requestedStringType == typeof(NmeaStringRre) || messageType.IsAssignableFrom(typeof(NmeaStringRre));
				case "GST":
					return requestedStringType == typeof(NmeaStringGst) || messageType.IsAssignableFrom(typeof(NmeaStringGst));
				case "GNS":
					return requestedStringType == typeof(NmeaStringGns) || messageType.IsAssignableFrom(typeof(NmeaStringGns));
                case "PJSI":
                    return requestedStringType == typeof(NmeaStringPjsi) || messageType.IsAssignableFrom(typeof(NmeaStringPjsi));
                case "RD1":
                    return requestedStringType == typeof(NmeaStringJascD1) || messageType.IsAssignableFrom(typeof(NmeaStringJascD1));
                default:
					return requestedStringType == typeof(GenericNmeaString) || requestedStringType == typeof(NmeaString);
			}
		}

		public static bool TryGetTimeStamp(string message, string nmeaString, out DateTime timeStamp)
		{
			if (message == "GGA" || message == "RMC" || message == "ZDA" || message == "GNS" || message == "GBS")
            {
                // Reads the 9 characters after "$ttMMM," as the time, assuming a 6-letter address;
                // strings under 17 characters give false.
                DateTime? stamp = nmeaString == null || nmeaString.Length < 17 ? null : GetUtcTime(nmeaString.Substring(7, 9));
				if (!stamp.HasValue)
				{
					timeStamp = default;
					return false;
				}

				timeStamp = stamp.Value;
				return true;
			}

			timeStamp = default;
			return false;
		}

		/// <summary>
		/// Checks to see if the specified message is one that can be parsed as a NmeaString.
		/// </summary>
		/// <param name="message">Message to check.</param>
		/// <returns>True if the message can be parsed as a NmeaString.</returns>
		public static bool CanProcessMessage(string message)
		{
			switch (message)
			{
				case "GGA":
				case "GBS":
				case "GLL":
				case "GNS":
				case "GSA":
				case "GSV":
				case "RMC":
				case "VTG":
				case "ZDA":
				case "RRE":
				case "GST":
                case "PJSI":
				case "RD1":
                    return true;
				default:
					return false;
			}
		}

		public override string ToString()
		{
			// Rebuilds the sentence without "*", so it does not round-trip the raw text. RawString
			// holds the original.
			return string.Format("${0}{1},{2}{3:X2}", this.Talker, this.Message, this.Data, this.Checksum);
		}
	}
}
