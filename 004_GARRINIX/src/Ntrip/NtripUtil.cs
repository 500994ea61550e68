/*
 * Builds NTRIP HTTP/1.1 GET requests as UTF-8 bytes and converts short text codes into typed
 * stream settings. The four request builders differ in two ways: whether they add a Basic
 * Authorization header, and whether they ask for RTCM and append a GGA sentence after the blank
 * line that ends the headers. Each conversion helper throws ArgumentException for an unknown
 * value. Helpers that call int.Parse also throw on text that is not a number.
 */
using System;
using System.Text;

namespace GARRINIX.Ntrip
{
	public static class NtripUtil
	{
		public static byte[] CreateRequest(string mountpoint, string hostUrlAndPort)
		{
			// A null mountpoint becomes empty, which produces the request line "GET / HTTP/1.1", a
			// request for the root path.
			if (mountpoint == null)
			{
				mountpoint = "";
			}

			//Build our request to send in HTTP format.
			var requestString =
				"GET /" + mountpoint + " HTTP/1.1\r\n"
				+ "Host: " + hostUrlAndPort + "\r\n"
				+ "User-Agent: Ntrip SampleReceiver\r\n"
				+ "Accept: */*\r\n"
				+ "Connection: close\r\n"
				+ "\r\n";
			return Encoding.UTF8.GetBytes(requestString);
		}

		public static byte[] CreateRequestAuth(string mountpoint, string username, string password, string hostUrlAndPort)
		{
			if (mountpoint == null)
			{
				mountpoint = "";
			}

			//Build our request to send in HTTP format.
			var requestString =
				"GET /" + mountpoint + " HTTP/1.1\r\n"
				+ "Host: " + hostUrlAndPort + "\r\n"
				+ "User-Agent: NTRIP SampleReceiver\r\n"
				+ "Accept: */*\r\n"
				+ "Connection: close\r\n"

				//BASIC AUTH PART HERE
				+ "Authorization: Basic " + CreateBasicAuthToken(username, password) + "\r\n"

				+ "\r\n";
			return Encoding.UTF8.GetBytes(requestString);
		}

		/// <summary>
		/// The GGA sentence comes after the blank line that ends the headers, so it is sent as body
		/// bytes in the same write. A CR LF is appended after it, so the caller passes the sentence
		/// without a line end.
		/// </summary>
		public static byte[] CreateRequestGga(string mountpoint, string gga, string hostUrlAndPort)
		{
			if (mountpoint == null)
			{
				mountpoint = "";
			}

			//Build our request to send in HTTP format.
			var requestString =
				"GET /" + mountpoint + " HTTP/1.1\r\n"
				+ "Host: " + hostUrlAndPort + "\r\n"
				+ "User-Agent: NTRIP SampleReceiver\r\n"
				+ "Connection: close\r\n"
				+ "Accept: rtk/rtcm, dgps/rtcm\r\n"
				+ "\r\n"

				//This is the GGA NMEA string.
				+ gga + "\r\n";
			return Encoding.UTF8.GetBytes(requestString);
		}

		/// <summary>
		/// Same request as CreateRequestGga, plus an Authorization header placed before the blank
		/// line so it stays among the headers.
		/// </summary>
		public static byte[] CreateRequestGgaAuth(string mountpoint, string username, string password, string gga, string hostUrlAndPort)
		{
			if (mountpoint == null)
			{
				mountpoint = "";
			}

			//Build our request to send in HTTP format.
			var requestString =
				"GET /" + mountpoint + " HTTP/1.1\r\n"
				+ "Host: " + hostUrlAndPort + "\r\n"
				+ "User-Agent: NTRIP SampleReceiver\r\n"
				+ "Connection: close\r\n"
				+ "Accept: rtk/rtcm, dgps/rtcm\r\n"
				//BASIC AUTH PART HERE
				+ "Authorization: Basic " + CreateBasicAuthToken(username, password) + "\r\n"

				+ "\r\n"

				//This is the GGA NMEA string.
				+ gga + "\r\n";

			return Encoding.UTF8.GetBytes(requestString);
		}

		/// <summary>
		/// Joins the username and password with a colon and Base64-encodes the ISO-8859-1 bytes,
		/// which is the HTTP Basic scheme. Example: user "a" with password "b" gives "a:b", encoded
		/// as "YTpi".
		/// </summary>
		static string CreateBasicAuthToken(string username, string password)
		{
			var userInfo = username + ":" + password;
			return Convert.ToBase64String(Encoding.GetEncoding("iso-8859-1").GetBytes(userInfo));
		}

		/// <summary>
		/// Only 0 and 1 map to a value; 2 throws ArgumentException, and non-numeric text makes
		/// int.Parse throw FormatException.
		/// </summary>
		public static bool GetNmeaSupportFromString(string str)
		{
			return int.Parse(str) switch
			{
				0 => false,
				1 => true,
				_ => throw new ArgumentException("Invalid NMEA support value."),
			};
		}

		public static NTripAuthenticationType GetAuthenticationTypeFromString(string str)
		{
			// ToUpper makes the match ignore case, so "b" and "B" both give Basic.
			return str.ToUpper() switch
			{
				"N" => NTripAuthenticationType.None,
				"B" => NTripAuthenticationType.Basic,
				"D" => NTripAuthenticationType.Digest,
				_ => throw new ArgumentException("Invalid stream authentication type."),
			};
		}

		public static NTripStreamCarrierInfoType GetCarrierFromString(string str)
		{
			int carrierValue = int.Parse(str);
			// Accepts 0 to 2 and casts the number directly to the enum, so the result depends on
			// the enum's underlying values.
			if (carrierValue < 0 || carrierValue > 2)
			{
				throw new ArgumentException("Invalid stream carrier info descriptor.");
			}

			return (NTripStreamCarrierInfoType)carrierValue;
		}

		public static bool GetFeeRequiredFromString(string str)
		{
			return str.ToUpper() switch
			{
				"Y" => true,
				"N" => false,
				_ => throw new ArgumentException("Invalid fee required field."),
			};
		}

		public static bool GetNmeaRequiredFromString(string str)
		{
			int nmeaValue = int.Parse(str);
			if (nmeaValue < 0 || nmeaValue > 1)
			{
				throw new ArgumentException("Invalid stream authentication type.");
			}

			return nmeaValue == 1;
		}

		public static NTripStreamSolution GetSolutionFromString(string str)
		{
			int solutionValue = int.Parse(str);
			if (solutionValue < 0 || solutionValue > 1)
			{
				throw new ArgumentException("Invalid stream authentication type.");
			}

			// 0 maps to SingleBase and 1 to Network; any other number has already thrown above.
			return solutionValue == 0 ? NTripStreamSolution.SingleBase : NTripStreamSolution.Network;
		}
	}
}
