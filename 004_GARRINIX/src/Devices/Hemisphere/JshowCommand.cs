/*
 * Sends "$JSHOW" followed by "$JK" and gathers the multi-line JSHOW reply into lists of field
 * records, keyed by each line's type keyword. Every reply line goes through the base character
 * parser. Field 0 selects the type, and later fields are appended to a pending JshowResponse. That
 * record is committed when the next line's first data field arrives, or when a non-JSHOW line
 * arrives after data. ProcessChar turns each finished line back into Handled so parsing continues,
 * and TryParse reports the command complete only after that non-JSHOW line. Static and extension
 * helpers then read baud rate, modes, port name, mask and age from the collected dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
    public class JshowResponse
    {
        private readonly List<string> _data;
        private readonly JshowCommand.JshowType _type;

        public JshowResponse(JshowCommand.JshowType type)
        {
            _type = type;
            _data = new List<string>();
        }

        public JshowCommand.JshowType Type => _type;

        public IList<string> Data {
            get { return _data; }
        }

        /// <summary>
        /// Uses Convert.ToInt32 with the current culture. A non-numeric field throws
        /// FormatException, and an index past the end throws ArgumentOutOfRangeException.
        /// </summary>
        public int GetInt(int index)
        {
            return Convert.ToInt32(Data[index]);
        }

        /// <summary>
        /// The invariant culture is used so that a dot is always read as the decimal separator.
        /// </summary>
        public double GetDouble(int index)
        {
            return Convert.ToDouble(Data[index], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For type Baud with fields "9600" and "PORTA", joined becomes "9600, PORTA, ". Trim drops
        /// the trailing space and TrimEnd drops the comma, giving "Baud-9600, PORTA".
        /// </summary>
        public override string ToString()
        {
            string joined = string.Empty;
            foreach (var item in Data)
            {
                joined = joined + item + ", ";
            }
            return $"{Type}-{joined.Trim().TrimEnd(',')}";
        }
    }

    public class JshowCommand : HemisphereAsciiCommand
    {
        public enum JshowType
        {
            Unknown,
            Baud,
            Asc,
            Diff,
            Alt,
            Limit,
            Mask,
            Pos,
            Air,
            Smooth,
            Freq,
            Age,
            Conf,
            Bin,
            Gp,
            ThisPort,
            Modes,
        }

        public const string ID = "JSHOW";
        public const string ID2 = "JK";
        /// <summary>
        /// Set once a non-JSHOW line follows JSHOW data; from then on TryParse reports the command
        /// as complete.
        /// </summary>
        private bool _completeCommand;
        /// <summary>
        /// Becomes true after the first complete JSHOW line. A later command-id failure then means
        /// the reply has ended rather than not yet begun.
        /// </summary>
        private bool _hasHandledData;

        /// <summary>
        /// Maps upper-case type names to types, for example "THISPORT" to ThisPort. The lookup is
        /// exact, so field 0 must arrive in upper case to be recognised.
        /// </summary>
        private readonly Dictionary<string, JshowType> _mappings = new Dictionary<string, JshowType>();

        public JshowCommand()
            : base(ID, "$" + ID + "\r\n$" + ID2 + "\r\n")
        {
            foreach (var type in Enum.GetValues(typeof(JshowType)).Cast<JshowType>())
            {
                _mappings.Add(type.ToString().ToUpperInvariant(), type);
            }
            Timeout = TimeSpan.FromSeconds(4);
        }

        protected JshowType CurrentType { get; private set; }

        protected JshowResponse CurrentData { get; private set; }

        private Dictionary<JshowType, List<JshowResponse>> InternalResponseData { get; set; }

        public IReadOnlyDictionary<JshowType, List<JshowResponse>> Response
        {
            get { return InternalResponseData; }
        }

        /// <summary>
        /// When the port name is null, empty or not a Port name, TryParse leaves port at
        /// default(Port).
        /// </summary>
        public Port ConnectedPort {
            get { Port port;
                Enum.TryParse(this.GetThisPortName(), true, out port);
                return port; }
        }

        public DateTime? ReceiveTime { get; private set; }

        public bool Expired { get; set; }

        /// <summary>
        /// The cast throws InvalidCastException for any other receiver type. The JK handler is
        /// registered before the base send, so it is in place when the command text, which includes
        /// "$JK", goes out.
        /// </summary>
        internal protected override void OnSend(IGnssReceiver receiver, bool originatesAtConfiguration)
        {
            ((HemisphereReceiver)receiver).SetupCommandHandler(HemisphereCommands.JkCommand(""));
            base.OnSend(receiver, originatesAtConfiguration);
        }

        protected override ParseResult ProcessChar(char ch, ReceiverReplyArgs args)
        {
            ParseResult result = base.ProcessChar(ch, args);
            if (result == ParseResult.Complete || result == ParseResult.CompleteWithRemainder)
            {
                // The receive time is estimated as now minus the parser's elapsed time, and only
                // the earliest estimate across all lines is kept.
                var receiveTime = DateTime.Now.Subtract(GetCurrentElapsed());
                if (!ReceiveTime.HasValue || receiveTime < ReceiveTime.Value)
                {
                    ReceiveTime = receiveTime;
                }

                _hasHandledData = true;
                // A finished line is turned back into Handled, and the line buffer and field index
                // are reset. The base parser then starts the next JSHOW line fresh instead of
                // ending the command.
                result = ParseResult.Handled;
                State = ParseState.None;
                args.Logger.DebugFormatted("Handled JSHOW data {0}", GetResponseString().Trim());
                ResponseData.Clear();
                ResetFieldIndex();
            }
            else if (result == ParseResult.FailedCommandId && _hasHandledData)
            {
                var receiveTime = DateTime.Now.Subtract(GetCurrentElapsed());
                if (receiveTime < ReceiveTime)
                {
                    ReceiveTime = receiveTime;
                }

                _completeCommand = true;
                // The last line's record is still pending here, because records are otherwise
                // committed only by the next line's field 1.
                if (CurrentData != null && CurrentData.Data.Count > 0)
                {
                    args.Logger.DebugFormatted("Handled JSHOW data {0}", GetResponseString().Trim());
                    AddResponseData();
                }
            }
            return result;
        }

        public override ParseResult TryParse(ReceiverReplyArgs args)
        {
            var parseResult = base.TryParse(args);
            if (_completeCommand)
            {
                parseResult = ParseResult.CompleteWithRemainder;
            }

            return parseResult;
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
        {
            // Field 0 is the type keyword. An unsupported keyword logs a warning and the field is
            // rejected.
            if (fieldIndex == 0)
            {
                if (_mappings.ContainsKey(fieldData))
                {
                    CurrentType = _mappings[fieldData];
                    return true;
                }
                logger.WarnFormatted("Unsupported JSHOW type {0}", fieldData);
                return false;
            }
            if (InternalResponseData == null)
                InternalResponseData = new Dictionary<JshowType, List<JshowResponse>>();

            // Field 1 of a new line commits the previous line's record. For example, after fields
            // "BAUD", "9600", "PORTA", the Baud record ["9600", "PORTA"] is stored when the next
            // line's field 1 arrives.
            if (fieldIndex == 1 && CurrentData != null)
            {
                AddResponseData();
            }

            if (CurrentData == null)
            {
                CurrentData = new JshowResponse(CurrentType);
            }

            CurrentData.Data.Add(fieldData);
            
            // Fields for the Unknown type are still stored, but the field is reported as not
            // parsed.
            if(CurrentType == JshowType.Unknown)
                return false;

            return true;
        }

        /// <summary>
        /// Appends the record to the list for its type, creating the list on first use, so repeated
        /// lines of one type accumulate in arrival order. It then clears CurrentData so the next
        /// field starts a new record.
        /// </summary>
        private void AddResponseData()
        {
            if (InternalResponseData.ContainsKey(CurrentData.Type))
            {
                InternalResponseData[CurrentData.Type].Add(CurrentData);
            }
            else
            {
                InternalResponseData.Add(CurrentData.Type, new List<JshowResponse> {CurrentData});
            }

            CurrentData = null;
        }

        /// <summary>
        /// Rebuilds the reply text from the parsed records, one "$&gt;JSHOW," line per record via
        /// JshowResponse.ToString. The output therefore shows type names and comma-space separators
        /// rather than the raw receiver text.
        /// </summary>
        public override string ResponseString
        {
            get
            {
                var sb = new StringBuilder();

                foreach (var kvp in InternalResponseData)
                {
                    foreach (var item in kvp.Value)
                    {
                        sb.AppendLine("$>JSHOW," + item);
                    }
                }

                return sb.ToString();
            }
        }
        
        /// <summary>
        /// Reads the baud rate from the Baud records. When not configuring the connected port, a
        /// record whose second field is "OTHER" wins, and its first field is cast to BaudRate (0 if
        /// it is not an integer). For example, records ["19200","OTHER"] and ["115200","PORTA"]
        /// give 19200.
        /// </summary>
        protected internal static BaudRate GetBaudRate(
            IReadOnlyDictionary<JshowCommand.JshowType, List<JshowResponse>> response,
            HemisphereReceiver hemisphere)
        {
            if (response?.ContainsKey(JshowCommand.JshowType.Baud) == true)
            {
                List<JshowResponse> receiverBaudConfigurations = response[JshowCommand.JshowType.Baud];

                if (!hemisphere.IsConfiguringConnectedPort)
                {
                    if (receiverBaudConfigurations.Exists(
                        x => x.Data.Count > 1 && x.Data[1] == "OTHER"))
                    {
                        int otherBaudRate;
                        int.TryParse(receiverBaudConfigurations.First(x => x.Data.Count > 1 && x.Data[1] == "OTHER").Data[0],
                            out otherBaudRate);

                        return (BaudRate)otherBaudRate;
                    }
                }

                // When configuring the connected port, the first record with a single field, or
                // whose second field names the connected port, is used. GetInt throws on a
                // non-numeric field, and default(BaudRate) is returned when nothing matches.
                if (hemisphere.IsConfiguringConnectedPort)
                {
                    return
                        receiverBaudConfigurations.Where(
                            baudConfig =>
                                baudConfig.Data.Count == 1 ||
                                (baudConfig.Data.Count == 2 &&
                                 baudConfig.Data[1] == hemisphere.ConnectedPort.ToString()))
                            .Select(baudConfig => (BaudRate)baudConfig.GetInt(0)).FirstOrDefault();
                }

                // Otherwise, a PORTU connection takes the PORTB record's rate. Every remaining
                // case, including a missing Baud entry, returns Unspecified.
                if (hemisphere.ConnectedPort == Port.PORTU)
                {
                    var secondary = receiverBaudConfigurations.FirstOrDefault(x => x.Data.Count > 1 && x.Data[1] == "PORTB");
                    if (secondary != null)
                    {
                        int secondaryBaudRate;
                        int.TryParse(secondary.Data[0],
                            out secondaryBaudRate);
                        return (BaudRate)secondaryBaudRate;
                    }
                }
            }
            return BaudRate.Unspecified;
        }
    }

    public static class JshowCommandExtensions
    {
        /// <summary>
        /// Returns null when the dictionary is null or has no Modes entry; otherwise returns the
        /// first Modes record.
        /// </summary>
        public static JshowResponse GetModes(this IReadOnlyDictionary<JshowCommand.JshowType, List<JshowResponse>> response)
        {
            if (response == null)
            {
                return null;
            }

            if (!response.ContainsKey(JshowCommand.JshowType.Modes))
            {
                return null;
            }

            return response[JshowCommand.JshowType.Modes].FirstOrDefault();
        }

        public static IList<JMode> GetEnabledModes(this IReadOnlyDictionary<JshowCommand.JshowType, List<JshowResponse>> response)
        {
            var modesResponse = response.GetModes();
            if (modesResponse == null)
            {
                return null;
            }

            var allModes = Enum.GetValues(typeof (JMode)).Cast<JMode>().ToList();
            var allStringModes = allModes.Select(mode => mode.ToString().ToUpperInvariant()).ToList();

            // Each field is compared exactly against the upper-cased JMode names. Fields with no
            // match are dropped, and the result keeps the reply's order.
            return modesResponse.Data.Select(mode => allStringModes.IndexOf(mode)).Where(enabledModeIndex => enabledModeIndex >= 0)
                    .Select(enabledModeIndex => allModes[enabledModeIndex]).ToList();
        }

        public static IList<JMode> GetEnabledModes(this JshowCommand command, IGnssReceiver receiver)
        {
            if (command.Response == null)
            {
                // The receiver is queried only when the command holds no response yet. On an
                // exception, the error is logged and null is returned. If the send succeeds but
                // Response stays null, GetModes returns null for it.
                var result = receiver.SendCommand(command, true);
                if (result.Exception != null)
                {
                    receiver.Logger.Error("Failed to get receiver modes because command failed", result.Exception);
                    return null;
                }
            }

            var modesResponse = command.Response.GetModes();
            if (modesResponse == null)
            {
                return null;
            }

            var allModes = Enum.GetValues(typeof(JMode)).Cast<JMode>().ToList();
            var allStringModes = allModes.Select(mode => mode.ToString().ToUpperInvariant()).ToList();

            var enabledModes =
                modesResponse.Data.Select(mode => allStringModes.IndexOf(mode)).Where(enabledModeIndex => enabledModeIndex >= 0)
                    .Select(enabledModeIndex => allModes[enabledModeIndex]).ToList();

            // GloOff and GpsOnly are treated as equivalent: having either one adds the other, so
            // callers can test for whichever name they use.
            if (enabledModes.Contains(JMode.GloOff) && !enabledModes.Contains(JMode.GpsOnly))
            {
                enabledModes.Add(JMode.GpsOnly);
            }

            if (enabledModes.Contains(JMode.GpsOnly) && !enabledModes.Contains(JMode.GloOff))
            {
                enabledModes.Add(JMode.GloOff);
            }

            return enabledModes;
        }

        public static string GetThisPortName(this IReadOnlyDictionary<JshowCommand.JshowType, List<JshowResponse>> configurationData)
        {
            string portname = string.Empty;
            // Returns an empty string when no ThisPort line was received; otherwise returns the
            // first field of the first ThisPort record.
            if (configurationData.ContainsKey(JshowCommand.JshowType.ThisPort))
            {
                List<JshowResponse> thisportResponses = configurationData[JshowCommand.JshowType.ThisPort];
                portname = thisportResponses.First().Data[0];
            }

            return portname;
        }

        public static string GetThisPortName(this JshowCommand command)
        {
            // Returns null, unlike the empty string above, when the command holds no response at
            // all.
            if (command.Response == null)
            {
                return null;
            }

            return command.Response.GetThisPortName();
        }

        public static int? GetMask(this IReadOnlyDictionary<JshowCommand.JshowType, List<JshowResponse>> response)
        {
            // Returns the first field of the first record as an integer, or null when that type
            // was not received.
            if (response.ContainsKey(JshowCommand.JshowType.Mask))
            {
                return response[JshowCommand.JshowType.Mask].FirstOrDefault().GetInt(0);
            }

            return null;
        }

        public static int? GetAge(this IReadOnlyDictionary<JshowCommand.JshowType, List<JshowResponse>> response)
        {
            if (response.ContainsKey(JshowCommand.JshowType.Age))
            {
                return response[JshowCommand.JshowType.Age].FirstOrDefault().GetInt(0);
            }

            return null;
        }
    }
}
