/*
 * Builds a JOFF sentence, adding ",ALL" when all is true, so the two forms are "$JOFF,ALL" and
 * "$JOFF" with CR LF; the command id is JOFF either way and no reply field is consumed.
 */
using SELVEREN.Common.Logging;
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices.Hemisphere
{
    public class JOffCommand : HemisphereAsciiCommand
    {
        public JOffCommand(bool all) : base("JOFF", $"$JOFF{(all ? ",ALL" :string.Empty)}\r\n")
        {
            this.FixedResponse = "$>\r\n";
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
