/*
 * Builds JDIFFX commands of several kinds and parses each reply into the property chosen by that
 * kind. List replies fill the available, exclude or include list, and single-value replies set the
 * source or the type. Static lists group correction types into families for callers. Commands that
 * carry one or more types expect the bare acknowledgement within 5 seconds, while the plain form
 * takes an optional caller-given fixed reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
	public class JDiffXCommand : HemisphereAsciiCommand
	{
		private JDiffXCommandTypes _commandType;

		private const string commandIdBase = "JDIFFX";

		public CorrectionSourceType DifferentialSource { get; set; }
		public CorrectionSourceType DifferentialType { get; set; }

		public List<CorrectionSourceType> AvailableDifferentialTypes = new List<CorrectionSourceType>();
		/// <summary>
		/// This list is filled like the public lists but is readable only inside this class.
		/// </summary>
		List<CorrectionSourceType> ExcludeDifferentialTypes = new List<CorrectionSourceType>();
		public List<CorrectionSourceType> IncludeDifferentialTypes = new List<CorrectionSourceType>();

		public static List<CorrectionSourceType> SbasSources = new List<CorrectionSourceType>()
		{
			CorrectionSourceType.SBAS,
		};
		
		public static List<CorrectionSourceType> NtripSources = new List<CorrectionSourceType>()
		{
			CorrectionSourceType.RTCM2,
			CorrectionSourceType.RTCM3,
			CorrectionSourceType.CMR,
			CorrectionSourceType.ROX,
			CorrectionSourceType.RTCM_23,
			CorrectionSourceType.ARTK
		};
		
		/// <summary>
		/// Every enum member except None, ALL, NTRIP and NTRIP_CONNECTING. It is built once, when
		/// the type is first used.
		/// </summary>
		public static List<CorrectionSourceType> AutoSources = Enum.GetValues(typeof(CorrectionSourceType)).Cast<CorrectionSourceType>().Where(x =>
			x != CorrectionSourceType.None &&
			x != CorrectionSourceType.NTRIP_CONNECTING &&
			x != CorrectionSourceType.NTRIP &&
			x != CorrectionSourceType.ALL).ToList();

		public static List<CorrectionSourceType> AtlasSources = new List<CorrectionSourceType>()
		{
			CorrectionSourceType.ARTK,
			CorrectionSourceType.ATLAS
		};

		public JDiffXCommand(JDiffXCommandTypes message, string fixedResponse = null) : base($"{commandIdBase},{message.ToString()}", $"$JDIFFX,{message.ToString()}\r\n")
		{
			// A null argument leaves FixedResponse as the base sets it.
			if (fixedResponse != null)
				FixedResponse = fixedResponse;
			_commandType = message;
		}

		public JDiffXCommand(JDiffXCommandTypes message, CorrectionSourceType correctionSourceType) : base($"{commandIdBase},{message.ToString()}", $"$JDIFFX,{message.ToString()},{correctionSourceType.ToString()}\r\n")
		{
			_commandType = message;
			FixedResponse = "$>\r\n";

			//default to 5 seconds for a response. 
			Timeout = new TimeSpan(0, 0, 5);
		}

		/// <summary>
		/// The types are joined by commas. For example, INCLUDE with RTCM3 and CMR gives
		/// "$JDIFFX,INCLUDE,RTCM3,CMR\r\n", and an empty list leaves a trailing comma.
		/// </summary>
		public JDiffXCommand(JDiffXCommandTypes message, List<CorrectionSourceType> correctionSourceTypes) : base($"{commandIdBase},{message.ToString()}", $"$JDIFFX,{message.ToString()},{string.Join(",", correctionSourceTypes)}\r\n")
		{
			_commandType = message;
			FixedResponse = "$>\r\n";

			//default to 5 seconds for a response. 
			Timeout = new TimeSpan(0, 0, 5);
		}

		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			throw new NotImplementedException("Correction Source is a global setting and cannot be configured per port");
		}

		/// <summary>
		/// A field that is not a type name returns false before the kind is checked. For example,
		/// reply fields "SBAS" and "RTCM3" for AVAILABLE leave a list of two entries.
		/// </summary>
		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			if (!Enum.TryParse<CorrectionSourceType>(fieldData, out var correctionSourceType))
				return false;

			switch (_commandType)
			{
				case JDiffXCommandTypes.AVAILABLE:
					return ParseAvailableData(correctionSourceType, fieldIndex);
				case JDiffXCommandTypes.EXCLUDE:
					return ParseExcludeData(correctionSourceType, fieldIndex);
				case JDiffXCommandTypes.INCLUDE:
					return ParseIncludeData(correctionSourceType, fieldIndex);
				case JDiffXCommandTypes.SOURCE:
					return ParseSourceData(correctionSourceType, fieldIndex);
				case JDiffXCommandTypes.TYPE:
					return ParseTypeData(correctionSourceType, fieldIndex);
				default:
					// Any kind not handled above throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Index 0 clears the list first, so each reply replaces the list rather than extending it.
		/// Duplicates within one reply are kept.
		/// </summary>
		private bool ParseAvailableData(CorrectionSourceType correctionSource, int fieldIndex)
		{
			if (fieldIndex == 0)
				AvailableDifferentialTypes.Clear();

			AvailableDifferentialTypes.Add(correctionSource);

			return true;
			
		}

		private bool ParseExcludeData(CorrectionSourceType correctionSource, int fieldIndex)
		{
			if (fieldIndex == 0)
				ExcludeDifferentialTypes.Clear();

			ExcludeDifferentialTypes.Add(correctionSource);

			return true;
			
		}

		private bool ParseIncludeData(CorrectionSourceType correctionSource, int fieldIndex)
		{
			if(fieldIndex == 0)
				IncludeDifferentialTypes.Clear();

			IncludeDifferentialTypes.Add(correctionSource);

			return true;
		}

		/// <summary>
		/// Only the first field is taken; any later field returns false.
		/// </summary>
		private bool ParseSourceData(CorrectionSourceType correctionSource, int fieldIndex)
		{
			if (fieldIndex == 0)
			{
				
				DifferentialSource =  correctionSource;
				return true;
			}

			return false;
		}

		private bool ParseTypeData(CorrectionSourceType correctionSource, int fieldIndex)
		{
			if (fieldIndex == 0)
			{
				
				DifferentialType = correctionSource;
				return true;
			}

			return false;
		}
	}
}
