/*
 * Parses a Hemisphere text reply one character at a time and builds the outgoing command text.
 * ProcessChar runs a state machine that waits for a dollar sign, then '>', then the command id and
 * a comma, and then splits the rest into comma-separated fields, each handed to the derived
 * class's OnFieldParsed until the line ends. State persists between calls, so each character
 * continues the previous parse, and every branch exits through the Failed case, which maps State
 * to the returned ParseResult. ForPort, ForOtherPort and AtRate change the port and rate and
 * rebuild the command through UpdateCommand.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
    public abstract class HemisphereAsciiCommand : ReceiverCommand
    {
        public const string OTHER = "OTHER";
        public const string SAVE = "SAVE";

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command) => base.PopulateAlternateAsciiCommands(commandId, command);

        /// <summary>
        /// These are the reply parser's states; the Failed case of ProcessChar translates each one
        /// into a ParseResult.
        /// </summary>
        protected internal enum ParseState
        {
            None,
            Indeterminant,
            CommandId,
            Fields,
            CarriageReturn,
            Complete,
            CompleteWithRemainder,
            Failed,
            FailedCommandId,
            FailedUnknown,
            Unknown,
            Unhandled,
            UnhandledWithRemainder,
        }

        protected internal ParseState State { get; protected set; }

        /// <summary>
        /// Holds the command id plus a trailing comma, which is the exact text expected after the
        /// dollar sign and '&gt;' in a reply; _commandIdCharIndex counts how much of it has matched
        /// so far.
        /// </summary>
        private readonly char[] _commandIdCharacters;
        private int _commandIdCharIndex;
        /// <summary>
        /// Holds the text of the field being collected; GatherFieldInfo creates it on first use.
        /// </summary>
        private StringBuilder _fieldData;
        /// <summary>
        /// Index of the next field handed to OnFieldParsed; ProcessChar never resets it, only
        /// ResetFieldIndex does.
        /// </summary>
        private int _fieldIndex = 0;

        protected internal HemisphereAsciiCommand(string commandId, string command)
            : base(commandId, command, (string)null)
        {
            _commandIdCharacters = (commandId + ",").ToCharArray();
        }

        protected internal HemisphereAsciiCommand(string commandId, string command, string fixedReply)
            : base(commandId, command, fixedReply)
        {
            _commandIdCharacters = (commandId + ",").ToCharArray();
        }

        protected internal HemisphereAsciiCommand(string commandId, byte[] command)
            : base(commandId, command, null)
        {
            _commandIdCharacters = (commandId + ",").ToCharArray();
        }
        
        protected override ParseResult ProcessChar(char ch, ReceiverReplyArgs args)
        {
            // Commands with a fixed reply are matched by the base class instead of by this state
            // machine.
            if (!string.IsNullOrEmpty(FixedResponse))
            {
                return base.ProcessChar(ch, args);
            }

            switch (State)
            {
                case ParseState.None:
                case ParseState.Indeterminant:
                case ParseState.FailedCommandId:
                case ParseState.Unhandled:
                case ParseState.UnhandledWithRemainder:
                    // A dollar sign always restarts the buffer; a '>' counts only when it is the
                    // second buffered character, and it moves the parse on to matching the command
                    // id.
                    if (ch == '$' || (ch == '>' && ResponseData.Count == 1))
                    {
                        if (ch == '$')
                        {
                            ResponseData.Clear();
                        }

                        State = ParseState.Indeterminant;
                        ResponseData.Add(ch);
                        if (ch == '>')
                        {
                            _commandIdCharIndex = 0;
                            State = ParseState.CommandId;
                        }
                        
                        goto case ParseState.Failed;
                    }
                    // A line feed returns the result for the current state without changing that
                    // state.
                    if (ch == '\n')
                    {
                        goto case ParseState.Failed;
                    }
                    // Any other character is not stored; the result only tells whether earlier
                    // characters are still buffered.
                    if (ResponseData.Count > 0)
                    {
                        State = ParseState.UnhandledWithRemainder;
                        goto case ParseState.Failed;
                    }
                    State = ParseState.Unhandled;
                    goto case ParseState.Failed;

                case ParseState.CommandId:
                    // Example: for id X, the expected text is X followed by a comma; once both
                    // have matched, parsing moves to Fields.
                    if (_commandIdCharIndex < _commandIdCharacters.Length && ch == _commandIdCharacters[_commandIdCharIndex])
                    {
                        ResponseData.Add(ch);

                        _commandIdCharIndex++;
                        if (_commandIdCharIndex == _commandIdCharacters.Length)
                        {
                            State = ParseState.Fields;
                        }

                        goto case ParseState.Failed;
                    }
                    // A mismatching 'U' directly after the dollar sign and '>' switches to
                    // Unknown, which collects the rest of the leading token to decide whether it
                    // names this command.
                    if (this.ResponseData.Count >= 2 && this.ResponseData[0] == '$' && this.ResponseData[1] == '>' && ch == 'U')
                    {
                        ResponseData.Add(ch);
                        State = ParseState.Unknown;
                        goto case ParseState.Failed;
                    }
                    // A carriage return abandons this attempt and waits for a new dollar sign.
                    if (ch == '\r')
                    {
                        State = ParseState.Indeterminant;
                        goto case ParseState.Failed;
                    }
                    // Any other mismatch keeps the buffered text and reports FailedCommandId; the
                    // next character is handled as at the start.
                    State = ParseState.FailedCommandId;
                    goto case ParseState.Failed;

                case ParseState.Fields:
                    ResponseData.Add(ch);
                    string fieldData;
                    // Characters inside a field are only buffered; a comma, carriage return or
                    // line feed completes the field.
                    if (!GatherFieldInfo(ch, out fieldData))
                    {
                        goto case ParseState.Failed;
                    }
                    // If the derived class returns false, the parse fails; Failed then persists,
                    // because the Failed case only returns.
                    if (!OnFieldParsed(fieldData, _fieldIndex, args.Logger))
                    {
                        State = ParseState.Failed;
                        goto case ParseState.Failed;
                    }
                    _fieldIndex++;
                    // Example: after the id, the text 1,2 followed by a carriage return and line
                    // feed gives field 1 at index 0, then field 2 at index 1 on the carriage
                    // return, then Complete on the line feed.
                    if (ch == '\r' || ch == '\n')
                    {
                        State = ch == '\n' ? ParseState.Complete : ParseState.CarriageReturn;
                    }
                    goto case ParseState.Failed;

                case ParseState.CarriageReturn:
                    // Any character other than a line feed after the carriage return drops the
                    // parse back to None, and it is reported as Unhandled.
                    State = ch == '\n' ? ParseState.Complete : ParseState.None;
                    goto case ParseState.Failed;

                case ParseState.Complete:
                case ParseState.CompleteWithRemainder:
                    // Characters after a completed reply are not stored; they only mark the result
                    // as having a remainder.
                    State = ParseState.CompleteWithRemainder;
                    goto case ParseState.Failed;

                // Consumes the rest of an unknown-command reply up to the line feed, then clears
                // the buffer and fails.
                case ParseState.FailedUnknown:
                    ResponseData.Add(ch);
                    if (ch != '\n')
                    {
                        goto case ParseState.Failed;
                    }
                    ResponseData.Clear();
                    State = ParseState.Failed;
                    goto case ParseState.Failed;

                case ParseState.Unknown:
                    if (ch == ',')
                    {
                        // Checks the whole buffered text, including its leading dollar sign and
                        // '>', for CommandId.
                        if (GetResponseString().Contains(CommandId))
                        {
                            ResponseData.Add(ch);
                            State = ParseState.FailedUnknown;
                            goto case ParseState.Failed;
                        }
                        State = ParseState.UnhandledWithRemainder;
                        goto case ParseState.Failed;
                    }
                    ResponseData.Add(ch);
                    goto case ParseState.Failed;
                
                default:
                    // Reached only for values outside the declared members, since every member has
                    // its own case.
                    throw new ArgumentOutOfRangeException();

                // This is the shared exit: every branch jumps here to turn the new State into a
                // ParseResult. Entering with State already Failed returns Failed without storing
                // the character.
                case ParseState.Failed:
                    switch (State)
                    {
                        case ParseState.Indeterminant:
                        case ParseState.CommandId:
                        case ParseState.Fields:
                        case ParseState.CarriageReturn:
                        case ParseState.FailedUnknown:
                        case ParseState.Unknown:
                            return ParseResult.Handled;
                        case ParseState.Complete:
                            return ParseResult.Complete;
                        case ParseState.CompleteWithRemainder:
                            return ParseResult.CompleteWithRemainder;
                        case ParseState.Failed:
                            return ParseResult.Failed;
                        case ParseState.FailedCommandId:
                            return ParseResult.FailedCommandId;
                        case ParseState.UnhandledWithRemainder:
                            return ParseResult.UnhandledWithRemainder;
                        case ParseState.None:
                        case ParseState.Unhandled:
                            return ParseResult.Unhandled;
                        default:
                            return ParseResult.Unhandled;
                    }
            }
        }

        /// <summary>
        /// Returns true with the finished field text when ch is a separator, which is left out of
        /// the text; otherwise it appends ch and returns false with a null result.
        /// </summary>
        private bool GatherFieldInfo(char ch, out string result)
        {
            if (_fieldData == null)
            {
                _fieldData = new StringBuilder();
            }

            if (ch == ',' || ch == '\r' || ch == '\n')
            {
                result = _fieldData.ToString();
                _fieldData.Clear();
                return true;
            }

            _fieldData.Append(ch);
            result = null;
            return false;
        }

        protected abstract bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger);

        /// <summary>
        /// Derived classes call this to restart field numbering at 0.
        /// </summary>
        protected void ResetFieldIndex()
        {
            _fieldIndex = 0;
        }

        /// <summary>
        /// Strips every carriage return and line feed pair, appends the port name (or OTHER when
        /// port is null) and optionally SAVE, then ends with one pair. Example: $X,1 with no port
        /// and save set gives $X,1,OTHER,SAVE followed by the pair.
        /// </summary>
        public string AppendPortToCommand(string command, Port? port, bool appendSaveAfterPort)
        {
            var modifiedCommand = command.Replace("\r\n", "");
            var modifiedCommandPortModifier = $",{port?.ToString() ?? OTHER}";
            var modifiedSave = appendSaveAfterPort ? $",{SAVE}" : string.Empty;
            return $"{modifiedCommand}{modifiedCommandPortModifier}{modifiedSave}\r\n";
        }

        public HemisphereAsciiCommand ForOtherPort(bool isforOtherPort)
        {
            IsForOtherPort = isforOtherPort;

            return UpdateCommand();
        }

        /// <summary>
        /// Rebuilds the command only when the port actually changes; otherwise it returns this
        /// unchanged.
        /// </summary>
        public HemisphereAsciiCommand ForPort(Port newPortName)
        {
            if(PortName != newPortName)
            {
                PortName = newPortName;

                return UpdateCommand();
            }

            return this;
        }

        public void ResetCommandWithoutPort()
        {
            PortName = null;
            UpdateCommand();
        }

        public HemisphereAsciiCommand AtRate(ReceiverUpdateRates rate)
        {
            Rate = rate;

            return UpdateCommand();
        }

        public ReceiverUpdateRates? Rate { get; set; }

        /// <summary>
        /// Builds a dollar sign and CommandId, then the rate, then the port, then a carriage return
        /// and line feed. A set PortName overrides the OTHER marker; for example, id X with a rate
        /// and IsForOtherPort but no port gives $X, the rate text, then OTHER.
        /// </summary>
        public virtual HemisphereAsciiCommand UpdateCommand()
        {
            var portString = IsForOtherPort ? ($",{OTHER}") : string.Empty;

            if (PortName != null)
            {
                portString = $",{PortName.ToString()}";
            }

            var rateString = Rate != null ? $",{Rate.Value.AsHemisphereString()}" : string.Empty;

            UpdateCommand($"${CommandId}{rateString}{portString}\r\n");

            return this;
        }

        public Port? PortName { get; internal set; }
        public bool IsForOtherPort { get; protected set; }
    }
}
