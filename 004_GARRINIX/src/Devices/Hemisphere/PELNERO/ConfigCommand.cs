/*
 * Sends a PELNERO "CFG" subcommand, either as a query or, when a value is given, as a set. For
 * example, subcommand "ABC" alone gives "CFG,ABC" and expects a reply. Adding value "1" gives
 * "CFG,ABC,1" with HasReply false. The reply id is always "CFG," plus the subcommand.
 */
using System.Collections.Generic;
using SELVEREN.Common.Logging;

namespace GARRINIX.Devices.Hemisphere.PELNERO
{
    public class ConfigCommand : PelneroAsciiCommand
    {
        public ConfigCommand(string subcommand, string value = null) : base("CFG," + subcommand, "CFG," + subcommand + (string.IsNullOrEmpty(value) ? "" : "," + value))
        {
            HasReply = string.IsNullOrEmpty(value);
        }
        public string Value { get; set; }

        public string RawResponse { get; private set; }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new System.NotImplementedException("Battery Status is a global setting and cannot be configured per port");
        }

        /// <summary>
        /// RawResponse is refreshed on every parsed field, so it holds the full response string
        /// even when a later field is rejected. Only field 0 is kept in Value.
        /// </summary>
        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            RawResponse = GetResponseString();
            if (fieldIndex == 0)
            {
                Value = fieldData;
                return true;
            }
            return false;
        }
    }
}
