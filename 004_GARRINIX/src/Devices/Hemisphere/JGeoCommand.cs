/*
 * Builds a JGEO request, optionally with a caller-supplied suffix, and fills its properties from
 * the reply one comma-separated field at a time. OnFieldParsed receives each field with its
 * zero-based index, strips a fixed-length label prefix chosen by that index and stores the rest,
 * so the order of fields in the reply decides which property gets which value.
 */
using SELVEREN.Common.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GARRINIX.Devices.Hemisphere
{
	public class JGeoCommand : HemisphereAsciiCommand
	{
		private const string commandIdBase = "JGEO";

        public JGeoCommand() : base(commandIdBase, $"${commandIdBase}\r\n")
        {

        }

        /// <summary>
        /// The suffix goes into both the command id and the sentence, so a suffix of ",X" gives id
        /// "JGEO,X" and sends "$JGEO,X" followed by CR LF.
        /// </summary>
        public JGeoCommand(string message) : base(commandIdBase + message, $"${commandIdBase}{message}\r\n")
        {

        }


        public int Azimuth { get; private set; }
		public int Elevation { get; private set; }
		public string Longitude { get; private set; }
		public string WaasPrnNumber { get; private set; }
		public string FrequencyUsed { get; private set; }
		public string FrequencySent { get; private set; }
		public string FrequencyBaudRate { get; private set; }

		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			throw new NotImplementedException();
		}

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {

            // Substring throws if a field is shorter than its prefix length, so every index here
            // assumes the reply carries its label.
            if (fieldIndex == 0)
            {
                this.FrequencySent = fieldData.Substring(5);
            }

            if (fieldIndex == 1)
            {
                this.FrequencyUsed = fieldData.Substring(5);
            }

            if (fieldIndex == 2)
            {
                // Index 2 holds either a baud rate or a PRN number; the five-character "Baud="
                // prefix is checked explicitly, otherwise a four-character label is dropped.
                if (fieldData.StartsWith("Baud="))
                {
                    this.FrequencyBaudRate = fieldData.Substring(5);
                }
                else
                {
                    this.WaasPrnNumber = fieldData.Substring(4);
                }
            }

            if (fieldIndex == 3)
            {
                this.Longitude = fieldData.Substring(4);
            }

            if (fieldIndex == 4)
            {
                // A failed parse leaves the value at zero. Math.Round on a decimal rounds halves
                // to even, so 12.5 becomes 12 and 13.5 becomes 14.
                Decimal.TryParse(fieldData.Substring(3), NumberStyles.Number, CultureInfo.InvariantCulture, out var elevation);
                this.Elevation = (int)Math.Round(elevation);
            }

            if (fieldIndex == 5)
            {
                Decimal.TryParse(fieldData.Substring(3), NumberStyles.Number, CultureInfo.InvariantCulture, out var azimuth);
                this.Azimuth = (int)Math.Round(azimuth);
            }

            // Every field is reported as consumed, including indexes past 5, which are ignored.
            return true;
        }
    }
}
