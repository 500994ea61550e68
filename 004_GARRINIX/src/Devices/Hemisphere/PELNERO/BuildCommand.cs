/*
 * Queries the device build string through the PELNERO ASCII command channel. The first reply field
 * is stored in Value, and any later field is rejected by returning false.
 */
using System.Collections.Generic;
using SELVEREN.Common.Logging;

namespace GARRINIX.Devices.Hemisphere.PELNERO
{
    public class BuildCommand : PelneroAsciiCommand
    {
        public BuildCommand() : base("BUILD", "BUILD")
        {
        }

        public string Value { get; set; }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new System.NotImplementedException();
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            if (fieldIndex == 0)
            {
                Value = fieldData;
                return true;
            }
            return false;
        }
    }
}
