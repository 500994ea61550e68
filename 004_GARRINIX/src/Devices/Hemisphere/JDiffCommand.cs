/*
 * Queries or sets the differential correction source with JDIFF. A query reads the requested and
 * active sources from reply fields 0 and 1, while a command with a suffix expects only the bare
 * acknowledgement.
 */
using System;
using System.Collections.Generic;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
	public class JDiffCommand : HemisphereAsciiCommand
	{

		private const string commandIdBase = "JDIFF";
		private const int sourceIndex = 0;
		private const int typeIndex = 1;

		public JDiffCommand() : base(commandIdBase, $"$JDIFF\r\n")
		{ }

		/// <summary>
		/// The suffix is appended to both the id and the command text as given, with no separator
		/// added.
		/// </summary>
		public JDiffCommand(string message) : base(commandIdBase + message, $"$JDIFF{message}\r\n")
		{
			FixedResponse = "$>\r\n";
		}


		public CorrectionSourceType RequestedCorrectionSource { get; private set; }

		public CorrectionSourceType ActiveCorrectionSource { get; private set; }


		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			throw new System.NotImplementedException();
		}

		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			switch (fieldIndex)
			{
				case sourceIndex:
					RequestedCorrectionSource = ParseFieldDataToCorrectionSourceType(fieldData);
					return true;

				case typeIndex:
					ActiveCorrectionSource = ParseFieldDataToCorrectionSourceType(fieldData);
					return true;

				// Fields past index 1 are rejected.
				default:
					return false;
			}
		}

		/// <summary>
		/// Enum.TryParse here is case-sensitive and also accepts numeric strings. Unknown names map
		/// to None, except "LBAND", which maps to ATLAS. For example, "SBAS" gives SBAS, while
		/// "sbas" or "XYZ" gives None.
		/// </summary>
		private CorrectionSourceType ParseFieldDataToCorrectionSourceType(string fieldData)
		{
			if(!Enum.TryParse(fieldData, out CorrectionSourceType result))
			{
				//special cased because ATLAS and LBAND can both produce LBAND for type 
				return (fieldData == "LBAND") ? CorrectionSourceType.ATLAS : CorrectionSourceType.None;
			}

			return result;
		}

	}
}
