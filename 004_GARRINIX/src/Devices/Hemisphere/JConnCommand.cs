/*
 * Builds the receiver's JCONN sentence, either joining two given ports as "$JCONN,portA,portB" or
 * sending the fixed "$JCONN,X" form. Both constructors mark the command as expecting no reply, and
 * any field handed to OnFieldParsed is reported as not consumed.
 */
using SELVEREN.Common.Logging;
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices.Hemisphere
{
	public class JConnCommand : HemisphereAsciiCommand
	{
        public JConnCommand(string portA, string portB) : base("JCONN", $"$JCONN,{portA},{portB}\r\n")
        {
            this.HasReply = false;
        }

        public JConnCommand() : base("JCONN", "$JCONN,X\r\n")
        {
            this.HasReply = false;
        }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException();
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			return false;
		}
	}
}
