/*
 * Builds JMODE sentences that switch one receiver mode on or off, or, through the parameterless
 * constructor, ask which modes are on. A set command starts as "$JMODE,<MODE>,YES" and IsDisabled
 * toggles the last field; a query command collects each mode named in the reply into EnabledModes.
 */
using SELVEREN.Common.Logging;
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices.Hemisphere
{
	internal class JModeCommand : HemisphereAsciiCommand
	{
        private readonly JMode _mode;
		private bool _isDisabled;
        private readonly bool _query;
        public const string JModePrefix = "JMODE";
        /// <summary>
        /// Filled only for query commands; nothing clears it, so parsing twice on one instance
        /// appends the modes again.
        /// </summary>
        public List<JMode> EnabledModes = new List<JMode>();

        public JModeCommand(JMode mode) : base("JMODE," + mode.ToString().ToUpperInvariant(), "$JMODE," + mode.ToString().ToUpperInvariant() + ",YES\r\n")
        {
            this._mode = mode;
            FixedResponse = "$>\r\n";
        }

        public JModeCommand() : base("JMODE", "$JMODE\r\n")
        {
            _query = true;
        }

        public bool IsDisabled
		{
			get => _isDisabled;
			set
			{
				_isDisabled = value;
				string message;
				if (_isDisabled)
				{
					message = "NO";
				}
				else
				{
					message = "YES";
				}
				// The mode name is upper-cased in the sentence, e.g. JMode.Tunnel disabled gives
				// "$JMODE,TUNNEL,NO".
				UpdateCommand("$JMODE," + _mode.ToString().ToUpperInvariant() + "," + message + "\r\n");
			}
		}

		public JModeCommand AsDisabled()
		{
			this.IsDisabled = true;
			return this;
		}

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException($"Receiver Mode is a global setting and cannot be configured per port");
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            if (_query) { return ParseQueryResponse(fieldData, fieldIndex, logger); }
			// Fields other than YES or NO leave IsDisabled unchanged but are still reported as
			// consumed.
			if (fieldData == "YES")
				this.IsDisabled = false;
			else if (fieldData == "NO")
				this.IsDisabled = true;

			return true;
		}

        private bool ParseQueryResponse(string fieldData, int fieldIndex, ILogger logger)
        {
            // Matching ignores case, so a field of "tunnel" or "TUNNEL" both map to JMode.Tunnel;
            // an unrecognised field is logged and reported as not consumed.
            if (Enum.TryParse(fieldData, true, out JMode mode))
            {
                EnabledModes.Add(mode);
                return true;
            }

            logger.Debug("ParseQueryResponse: Parse failed, fieldData = " + fieldData);
            return false;
        }
    }
}
