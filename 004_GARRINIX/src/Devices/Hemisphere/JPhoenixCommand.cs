/*
 * Sends a JPHOENIX sentence carrying the caller's text after a comma, e.g. "X" gives
 * "$JPHOENIX,X"; the same text also becomes part of the command id.
 */
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices.Hemisphere
{
    internal class JPhoenixCommand : HemisphereAsciiCommand
    {
        public const string JPhoenixPrefix = "JPHOENIX";
        public JPhoenixCommand(string additionalCommands) : base($"JPHOENIX,{additionalCommands}", $"$JPHOENIX,{additionalCommands}\r\n")
        {
            this.FixedResponse = "$>\r\n";
        }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException($"Receiver Mode is a global setting and cannot be configured per port");
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, SELVEREN.Common.Logging.ILogger logger)
        {
            // Every reply field is accepted as consumed without being stored.
            return true;
        }
    }
}
