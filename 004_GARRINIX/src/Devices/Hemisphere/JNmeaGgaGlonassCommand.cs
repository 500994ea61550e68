/*
 * Controls the JNMEA GGAALLGNSS setting, a YES or NO switch, keeping the outgoing sentence in step
 * with IncludeFullGnssInfo and updating that property from a YES or NO reply.
 */
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices.Hemisphere
{
    public class JNmeaGgaGlonassCommand : HemisphereAsciiCommand
    {
        private bool _includeFullGnssInfo;

        public const string CommandKey = "JNMEA,GGAALLGNSS";

        /// <summary>
        /// This form sends the key with nothing after the trailing comma, and IncludeFullGnssInfo
        /// stays false until a reply is parsed.
        /// </summary>
        public JNmeaGgaGlonassCommand() : base("JNMEA,GGAALLGNSS", "$JNMEA,GGAALLGNSS,\r\n")
        {
            this.FixedResponse = "$>\r\n";
        }

        public JNmeaGgaGlonassCommand(bool includeFullGnssInfo) : base("JNMEA,GGAALLGNSS", GetCommand(includeFullGnssInfo))
        {
            // The setter rebuilds the same sentence the base constructor received, so the command
            // text is unchanged here.
            this.IncludeFullGnssInfo = includeFullGnssInfo;
            this.FixedResponse = "$>\r\n";
        }

        private static string GetCommand(bool includeFullGnssInfo)
        {
            return "$JNMEA,GGAALLGNSS," + (includeFullGnssInfo ? "YES" : "NO") + "\r\n";
        }

        public bool IncludeFullGnssInfo
        {
            get => _includeFullGnssInfo;
            set
            {
                _includeFullGnssInfo = value;
                UpdateCommand(GetCommand(_includeFullGnssInfo));
            }
        }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException();
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, SELVEREN.Common.Logging.ILogger logger)
        {
            // Empty fields and anything other than exactly YES or NO are reported as not consumed;
            // the comparison is case-sensitive.
            if (string.IsNullOrEmpty(fieldData)) { return false; }
            if (fieldData == "YES") { this.IncludeFullGnssInfo = true; return true; }
            if (fieldData == "NO") { this.IncludeFullGnssInfo = false; return true; }
            return false;
        }
    }
}
