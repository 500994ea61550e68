/*
 * Builds a JATLAS,LIMIT command from a suffix. It captures the first two reply fields as Option
 * and Threshold so callers can compare them with wanted values.
 */
using System.Collections.Generic;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
	public class JAtlasLimitCommand : HemisphereAsciiCommand
	{
		/// <summary>
		/// The suffix is appended as given, with no separator added. A blank suffix leaves
		/// FixedResponse as the base sets it, while a non-blank one expects the bare "$&gt;"
		/// acknowledgement.
		/// </summary>
		public JAtlasLimitCommand(string message) : base("JATLAS,LIMIT" + message, "$JATLAS,LIMIT" + message + "\r\n")
		{
			if (!string.IsNullOrWhiteSpace(message))
				FixedResponse = "$>\r\n";
		}

		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			throw new System.NotImplementedException();
		}

		public string Option
		{
			get;
			set;
		}

		public string Threshold
		{
			get;
			set;
		}


		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			switch (fieldIndex)
			{
				case 0:
					Option = fieldData;
					return true;

				case 1:
					Threshold = fieldData;
					return true;
			}

			// Fields past index 1 are ignored but still reported as handled.
			return true;
		}

		/// <summary>
		/// Returns true if either stored field differs by string comparison from the value given.
		/// Fields that were never parsed are null, so they match only a null argument.
		/// </summary>
		public bool IsUpdateNeeded(string option, string threshold)
		{
			return (Option != option || Threshold != threshold);
		}
	}
}
