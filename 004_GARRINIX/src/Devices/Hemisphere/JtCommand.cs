/*
 * Sends "$JT" and stores the reply's first field as a GpsEngine value and a later field as
 * GpsMode.
 */
using System;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
    public class JtCommand : HemisphereAsciiCommand
    {
        public JtCommand()
            : base("JT", "$JT"+'\r'+'\n')
        {
        }

        public GpsEngine GpsEngine { get; set; }

        public string GpsMode { get; set; }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            if (fieldIndex == 0)
            {
                GpsEngine engine;
                // This Enum.TryParse overload is case-sensitive; an unrecognised name leaves
                // default(GpsEngine).
                Enum.TryParse(fieldData, out engine);

                GpsEngine = engine;
                return true;
            }

            // Every field after the first overwrites GpsMode, so only the last one is kept.
            GpsMode = fieldData;
            return true;
        }
    }
}
