/*
 * Sends JASC for the D1 message at a given rate, expects the bare acknowledgement and rejects
 * every reply field.
 */
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
	public class JascD1Command : JascCommand
	{
		public JascD1Command(ReceiverUpdateRates rate) : base("D1", rate)
		{
			Rate = rate;
			FixedResponse = "$>\r\n";
		}
		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			return false;
		}
	}
}
