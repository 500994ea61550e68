/*
 * Builds "$JSIGNAL" requests that either query or set which signals the receiver includes or
 * excludes, and parses the signals listed in the reply into enum values. The query factories send
 * only INCLUDE or EXCLUDE. The setting factories append a comma-separated, upper-cased signal list
 * and set a fixed reply of "$>" plus CR LF. Type is read back from the command text, and the
 * parser uses it to pass over the echoed INCLUDE or EXCLUDE field. A companion static class holds
 * preset signal arrays that fit the params argument of the setting factories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SELVEREN.Common.Logging;

namespace GARRINIX.Devices.Hemisphere
{
    public class JSignalCommand : HemisphereAsciiCommand
    {
        public const string CommandID = "JSIGNAL";

        public enum JSignalType
        {
            Include,
            Exclude,
        }

        /// <summary>
        /// GetSignalString upper-cases these names, so their spelling is the text sent. For
        /// example, E1Bc goes out as "E1BC".
        /// </summary>
        public enum JSignals
        {
            All,
            L1C,
            L1Ca,
            L1P,
            L2P,
            L2C,
            L5,
            QZSL1CA,
            QZSL2C,
            QZSL5,
            G1,
            G2,
            G3OC,
            E1Bc,
            E5A,
            E5B,
            E5ALT,
            E6BC,
            B1,
            B2,
            B3,
            B2A,
            B2B,
            B1C,
            B2ACE,
            IRNL5,
        }

        /// <summary>
        /// The parameterless constructor produces the include query "$JSIGNAL,INCLUDE" followed by
        /// CR LF.
        /// </summary>
        protected JSignalCommand()
            : this("INCLUDE")
        {
        }

        /// <summary>
        /// Holds the signals parsed from the current reply. It is replaced by a new list whenever
        /// field 0 arrives, so each reply starts empty.
        /// </summary>
        private List<JSignals> _response = new List<JSignals>();

        protected JSignalCommand(string commandData)
            : base(CommandID, "$" + CommandID + "," + commandData + '\r'+'\n')
        {
        }

        public static JSignalCommand IncludeQuery()
        {
            return new JSignalCommand();
        }

        public static JSignalCommand ExcludeQuery()
        {
            return new JSignalCommand("EXCLUDE");
        }

        public static JSignalCommand WithExclude(params JSignals[] signals)
        {
            var signalDataList = GetSignalString(signals);
            // For example, WithExclude(JSignals.G1, JSignals.E1Bc) sends
            // "$JSIGNAL,EXCLUDE,G1,E1BC" plus CR LF and sets FixedResponse to "$>" plus CR LF.
            return new JSignalCommand("EXCLUDE," + signalDataList) { FixedResponse = "$"+'>'+'\r'+'\n' };
        }

        public static JSignalCommand WithInclude(params JSignals[] signals)
        {
            var signalDataList = GetSignalString(signals);
            return new JSignalCommand("INCLUDE," + signalDataList) { FixedResponse = "$" + '>' + '\r' + '\n' };
        }

        /// <summary>
        /// A comma is placed only before the second and later names. An empty array yields an empty
        /// string, which leaves the command ending in "INCLUDE," or "EXCLUDE," with a trailing
        /// comma.
        /// </summary>
        private static string GetSignalString(JSignals[] signals)
        {
            StringBuilder builder = new StringBuilder();
            foreach (JSignals s in signals)
            {
                if (builder.Length > 0)
                {
                    builder.Append(",");
                }
                builder.Append(s.ToString().ToUpperInvariant());
            }
            return builder.ToString();
        }

        /// <summary>
        /// The type is derived from the command text rather than stored. Any text containing
        /// EXCLUDE, in any case, gives Exclude; everything else, including a null text, gives
        /// Include.
        /// </summary>
        public JSignalType Type
        {
            get
            {
                if (AsciiCommand?.ToUpperInvariant().Contains("EXCLUDE") == true)
                {
                    return JSignalType.Exclude;
                }
                return JSignalType.Include;
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot alter the parsed list through it.
        /// </summary>
        public JSignals[] Response => _response?.ToArray();

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            // Field 0 starts a new list. When that field just echoes the command kind, compared
            // case-insensitively, it is accepted without being treated as a signal.
            if (_response == null || fieldIndex == 0)
            {
                _response = new List<JSignals>();

                if (fieldData.ToUpperInvariant() == Type.ToString().ToUpperInvariant())
                {
                    return true;
                }
            }

            // The field is upper-cased, so matching ignores case. A field with no matching case
            // adds nothing, and a null field matches no case.
            switch (fieldData?.ToUpperInvariant())
            {
                case "ALL":
                    _response.Add(JSignals.All);
                    break;
                case "L1CA":
                    _response.Add(JSignals.L1Ca);
                    break;
                case "L1P":
                    _response.Add(JSignals.L1P);
                    break;
                case "L2P":
                    _response.Add(JSignals.L2P);
                    break;
                case "L2C":
                    _response.Add(JSignals.L2C);
                    break;
                case "L5":
                    _response.Add(JSignals.L5);
                    break;
                case "QZSL1CA":
                    _response.Add(JSignals.QZSL1CA);
                    break;
                case "QZSL2C":
                    _response.Add(JSignals.QZSL2C);
                    break;
                case "QZSL5":
                    _response.Add(JSignals.QZSL5);
                    break;
                case "G1":
                    _response.Add(JSignals.G1);
                    break;
                case "G2":
                    _response.Add(JSignals.G2);
                    break;
                case "G3OC":
                    _response.Add(JSignals.G3OC);
                    break;
                case "E1BC":
                    _response.Add(JSignals.E1Bc);
                    break;
                case "E5A":
                    _response.Add(JSignals.E5A);
                    break;
                case "E5B":
                    _response.Add(JSignals.E5B);
                    break;
                case "E5ALT":
                    _response.Add(JSignals.E5ALT);
                    break;
                case "E6BC":
                    _response.Add(JSignals.E6BC);
                    break;
                case "B1":
                    _response.Add(JSignals.B1);
                    break;
                case "B2":
                    _response.Add(JSignals.B2);
                    break;
                case "B3":
                    _response.Add(JSignals.B3);
                    break;
                case "B2A":
                    _response.Add(JSignals.B2A);
                    break;
                case "B2B":
                    _response.Add(JSignals.B2B);
                    break;
                case "B1C":
                    _response.Add(JSignals.B1C);
                    break;
                case "B2ACE":
                    _response.Add(JSignals.B2ACE);
                    break;
            }

            // A field counts as parsed only once at least one signal has been recognised in this
            // reply, so an unknown signal appearing before any known one returns false.
            return _response.Count > 0;
        }
    }

    public static class JSignalConfigurations
    {
        /// <summary>
        /// Fixed preset signal sets, each of which can be passed directly to WithInclude or
        /// WithExclude.
        /// </summary>
        public static readonly JSignalCommand.JSignals[] GNSLegacyGpsSignals = new JSignalCommand.JSignals[]
        {
            JSignalCommand.JSignals.L1Ca
        };

        public static readonly JSignalCommand.JSignals[] GNSLegacyMultiGnssSignals = new JSignalCommand.JSignals[]
        {
            JSignalCommand.JSignals.G1,
            JSignalCommand.JSignals.E1Bc,
            JSignalCommand.JSignals.B1
        };

        public static readonly JSignalCommand.JSignals[] GNS3SGpsSignals = new JSignalCommand.JSignals[]
        {
            JSignalCommand.JSignals.L1C,
            JSignalCommand.JSignals.L1Ca,
            JSignalCommand.JSignals.L1P
        };

        public static readonly JSignalCommand.JSignals[] GNS3SMultiGnssSignals = new JSignalCommand.JSignals[]
        {
            JSignalCommand.JSignals.G1,
            JSignalCommand.JSignals.E1Bc,
            JSignalCommand.JSignals.B1,
            JSignalCommand.JSignals.B1C,
            JSignalCommand.JSignals.QZSL1CA
        };

        public static readonly JSignalCommand.JSignals[] GNS3MGpsSignals = new JSignalCommand.JSignals[]
        {
            JSignalCommand.JSignals.L1C,
            JSignalCommand.JSignals.L1Ca,
            JSignalCommand.JSignals.L1P,
            JSignalCommand.JSignals.L2P,
            JSignalCommand.JSignals.L2C,
            JSignalCommand.JSignals.L5
        };

        public static readonly JSignalCommand.JSignals[] GNS3MMultiGnssSignals = new JSignalCommand.JSignals[]
        {
            JSignalCommand.JSignals.G1,
            JSignalCommand.JSignals.G2,
            JSignalCommand.JSignals.G3OC,

            JSignalCommand.JSignals.E1Bc,
            JSignalCommand.JSignals.E5A,
            JSignalCommand.JSignals.E5B,
            JSignalCommand.JSignals.E5ALT,

            JSignalCommand.JSignals.B1,
            JSignalCommand.JSignals.B1C,
            JSignalCommand.JSignals.B2,
            JSignalCommand.JSignals.B3,
            JSignalCommand.JSignals.B2A,
            JSignalCommand.JSignals.B2B,
            JSignalCommand.JSignals.B2ACE,

            JSignalCommand.JSignals.QZSL1CA,
            JSignalCommand.JSignals.QZSL2C,
            JSignalCommand.JSignals.QZSL5,
            JSignalCommand.JSignals.IRNL5          
        };
    }
}
