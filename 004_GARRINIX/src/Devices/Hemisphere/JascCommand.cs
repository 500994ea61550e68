/*
 * Builds JASC commands that turn on an ASCII output message and expect the bare acknowledgement.
 * The message can be given as a name with a rate, as an NMEA sentence enum prefixed with "GP" at
 * rate 1, or as a talker plus a sentence name at rate 1. Reply fields are not parsed.
 */
using System;
using System.Collections.Generic;
using SELVEREN.Common.Logging;

namespace GARRINIX.Devices.Hemisphere
{
	public class JascCommand : HemisphereAsciiCommand
	{
		public JascCommand(string message, ReceiverUpdateRates rate) : base($"JASC,{message}", $"$JASC,{message},{rate.AsHemisphereString()}\r\n")
		{
			Rate = rate;
			FixedResponse = "$>\r\n";
		}

		/// <summary>
		/// The enum name is upper-cased, so a member named Foo gives "$JASC,GPFOO,1\r\n".
		/// </summary>
		public JascCommand(HemisphereNmeaSentences nmeaString) : base($"JASC,GP{nmeaString.ToString().ToUpperInvariant()}", $"$JASC,GP{nmeaString.ToString().ToUpperInvariant()},1\r\n")
		{
			FixedResponse = "$>\r\n";
			Rate = ReceiverUpdateRates.One;
		}

		public JascCommand(string talker, string nmeaString) : base($"JASC,{talker}{nmeaString}", $"$JASC,{talker}{nmeaString},1\r\n")
		{
			FixedResponse = "$>\r\n";
			Rate = ReceiverUpdateRates.One;
		}

		/// <summary>
		/// Every port, U included, gets the full command with that port appended. This passes false
		/// where JBaudCommand passes true for port B.
		/// </summary>
		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			var dictionary = new Dictionary<Port, string>
			{
				{Port.PORTA, AppendPortToCommand(command,Port.PORTA,false)},
				{Port.PORTB, AppendPortToCommand(command,Port.PORTB,false)},
				{Port.PORTU, AppendPortToCommand(command,Port.PORTU,false)}
			};
			return dictionary;
		}

		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			return false;
		}
	}
}
