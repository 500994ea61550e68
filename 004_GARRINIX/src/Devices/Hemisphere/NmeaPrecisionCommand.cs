/*
 * Sets or queries how many decimal places the receiver uses in NMEA output. The set form expects a
 * fixed $> acknowledgement, while the query form parses the returned number back into Decimals.
 */
using System;
using System.Collections.Generic;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
    public class NmeaPrecisionCommand : HemisphereAsciiCommand
    {
        private int _decimals;
        public NmeaPrecisionCommand(int decimals = 8) : base("JNMEA,PRECISION", $"$JNMEA,PRECISION,{decimals}\r\n")
        {
            Decimals = decimals;
            FixedResponse = "$>\r\n";
        }

        /// <summary>
        /// Chaining to this() first builds the set form with 8 decimals while IsQuery is still
        /// false. A true query then swaps in the bare query text and clears the fixed response.
        /// </summary>
        public NmeaPrecisionCommand(bool query) : this()
        {
            IsQuery = query;

            if (query)
            {
                var command = $"$JNMEA,PRECISION\r\n";
                UpdateCommand(command);
                FixedResponse = null;
            }
        }

        public int Decimals
        {
            get => _decimals;
            set
            {
                _decimals = value;

                // For a query, a parsed reply only stores the number, so the outgoing text stays
                // the bare query.
                if (IsQuery)
                {
                    return;
                }

                var command = $"$JNMEA,PRECISION,{_decimals}\r\n";
                UpdateCommand(command);
            }
        }

        public bool IsQuery { get; }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException("NMEA Precision is a global setting and cannot be configured per port");
        }

        /// <summary>
        /// Only an integer field is accepted, so a field of 6 sets Decimals to 6. Any other field
        /// returns false and leaves Decimals unchanged.
        /// </summary>
        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            if (Int32.TryParse(fieldData, out var decimals))
            {
                Decimals = decimals;
                return true;
            }

            return false;
        }
    }
}
