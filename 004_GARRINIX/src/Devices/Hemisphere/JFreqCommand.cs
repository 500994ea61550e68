/*
 * Queries or sets L-band frequency settings with JFREQ. A query reads reply fields 0 to 4 into
 * Sent, Used, Baud, Geo and the auto flag, while a command with a suffix expects the bare
 * acknowledgement.
 */
using System;
using System.Collections.Generic;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
	public class JFreqCommand : HemisphereAsciiCommand
	{
		private const string commandIdBase = "JFREQ";

		public string Sent { get; set; }
		public string Used { get; set; }
		public string Baud { get; set; }
		public string Geo { get; set; }
		public bool AutoEnabled { get; set; }


		public JFreqCommand() : base("JLBEAM", $"$JFREQ\r\n")
		{ }

		/// <summary>
		/// The suffix is appended to the id and the command text with no separator added.
		/// </summary>
		public JFreqCommand(string message) : base(commandIdBase + message, $"$JFREQ{message}\r\n")
		{
			FixedResponse = "$>\r\n";
		}

		

		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			throw new NotImplementedException();
		}
		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			switch (fieldIndex)
			{
				case 0:
					Sent = fieldData;
					return true;
				case 1:
					Used = fieldData;
					return true;
				case 2:
					Baud = fieldData;
					return true;
				case 3:
					Geo = fieldData;
					return true;
				case 4:
					// The flag is true only for the exact, case-sensitive text "AUTO"; any other
					// value sets it false.
					AutoEnabled = (fieldData == "AUTO");
					return true;
				// Fields past index 4 are rejected.
				default:
					return false;
			}
		}
	}
}
