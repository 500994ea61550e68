/*
 * Builds a JBAUD command that sets a baud rate, optionally for a named port, and marks it as
 * having no reply. AtRate and ForPort each rebuild both the command text and the expected echo
 * from the current rate and port, so they can be chained in either order.
 */
using System.Collections.Generic;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
	
	public class JBaudCommand : HemisphereAsciiCommand
	{
		public JBaudCommand() : base("JBAUD", $"$JBAUD,{(int)BaudRate.B115200}\r\n")
		{
			Rate = BaudRate.B115200;
			HasReply = false;
		}

		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			// Port A always gets the default rate plus the save flag, whatever Rate holds. Port B
			// reuses the full command with its port appended, and port U maps to an empty string.
			var id = commandId.Replace("\r\n", "");


			var dictionary = new Dictionary<Port, string>
			{
				{Port.PORTA, $"{id},{(int)BaudRate.B115200},{Port.PORTA},{SAVE}\r\n"},
				{Port.PORTB, AppendPortToCommand(command,Port.PORTB,true)},
				{Port.PORTU, string.Empty}
			};
			return dictionary;
		}

		public BaudRate Rate { get; protected set; }
		public string PortName { get; protected set; }


		public JBaudCommand AtRate(BaudRate rate)
		{
			Rate = rate;
			UpdateCommand();
			return this;
		}

		/// <summary>
		/// For rate R and port name P, the command becomes "$JBAUD,R,P\r\n" and the expected reply
		/// becomes "$&gt;JBAUD,R,P\r\n". With no port name, the ",P" part is left out of both.
		/// </summary>
		private void UpdateCommand()
		{
			string command;
			if (string.IsNullOrEmpty(PortName))
				command = CommandId + "," + (int)Rate + "\r\n";
			else
				command = CommandId + "," + (int)Rate + "," + PortName + "\r\n";

			UpdateCommand("$" + command);
			FixedResponse = "$>" + command;
		}


		/// <summary>
		/// Every reply field is rejected.
		/// </summary>
		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			return false;
		}

		public JBaudCommand ForPort(string portName)
		{
			PortName = portName;
			UpdateCommand();
			return this;
		}
	}
}
