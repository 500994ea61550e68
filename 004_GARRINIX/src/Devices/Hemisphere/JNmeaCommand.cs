/*
 * Sends a JNMEA sentence whose body is the caller's suffix appended directly to "JNMEA", so the
 * suffix must carry its own leading comma, e.g. ",GGA" gives "$JNMEA,GGA"; reply fields are never
 * consumed.
 */
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices.Hemisphere
{
    public class JNmeaCommand : HemisphereAsciiCommand
    {
        private bool _includeFullGnssInfo;

        public const string CommandKey = "JNMEA";

        public JNmeaCommand(string message) : base(@CommandKey + message, $"${CommandKey}{message}\r\n")
        {
            this.FixedResponse = "$>\r\n";
        }

        
        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException();
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, SELVEREN.Common.Logging.ILogger logger)
        {
            return false;
        }
    }
}
