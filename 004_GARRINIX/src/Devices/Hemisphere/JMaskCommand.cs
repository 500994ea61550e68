/*
 * Sets the receiver's mask angle with a JMASK sentence, keeping the outgoing sentence in step with
 * Value.
 */
using SELVEREN.Common.Logging;
using System;
using System.Collections.Generic;

namespace GARRINIX.Devices.Hemisphere
{
	public class JMaskCommand : HemisphereAsciiCommand
	{
		private int _value;

		public JMaskCommand() : base("JMASK", "$JMASK,5\r\n")
		{
			// Assigned directly rather than through Value because the base constructor has already
			// built the matching "$JMASK,5" sentence.
			this._value = 5;
			this.FixedResponse = "$>\r\n";
		}

		/// <summary>
		/// Default: 5 = 5 degrees
		/// NOTE: This is now a global command and cannot be configured per port
		/// </summary>
		public int Value
		{
			get => _value;
			set
			{
				// Each assignment rebuilds the sentence, e.g. Value = 10 yields "$JMASK,10" plus
				// CR LF.
				_value = value;
				UpdateCommand("$" + CommandId + "," + _value + "\r\n");
			}
		}

		public JMaskCommand WithValue(int value)
		{
			this.Value = value;
			return this;
		}

		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			throw new NotImplementedException($"Mask Angle is a global setting and cannot be configured per port");
		}
		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			if (fieldIndex == 0)
			{
				// Convert.ToInt32 throws FormatException on non-numeric text; parsing also
				// rewrites the outgoing sentence to the reported value.
				this.Value = Convert.ToInt32(fieldData);
				return true;
			}

			return false;
		}
	}
}
