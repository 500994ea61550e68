/*
 * Represents one command sent to a GNSS receiver and matches the receiver's replies to it. OnSend
 * restarts the elapsed timer and writes the ASCII or binary form through the receiver's data
 * provider. When a Hemisphere receiver is being configured through a port other than the one it is
 * connected on, OnSend sends a per-port alternate text instead. TryParse passes each reply either
 * to a supplied handler or to a per-character matcher, which by default compares bytes with a
 * fixed expected reply. Bytes that do not belong to the command are collected in the reply args so
 * they can be passed on, and OnTimeout gives a partly matched reply one short extension before
 * releasing what it holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Devices.Ublox;
using GARRINIX.Nmea;

namespace GARRINIX.Devices.Commands
{
    public class ReceiverCommand
    {
        #region fields
        /// <summary>
        /// When supplied, this handler replaces the built-in character matching in TryParse
        /// entirely.
        /// </summary>
        readonly Func<ReceiverReplyArgs, ParseResult> _handler;
        /// <summary>
        /// Restarted by StartTimer when the command is sent and read through Elapsed.
        /// </summary>
        readonly Stopwatch _timer = new Stopwatch();
        /// <summary>
        /// Characters matched so far against FixedResponse.
        /// </summary>
        private List<char> _responseData;
        #endregion

        #region constructor

        /// <summary>
        /// Defaults to a 1250 ms timeout with a reply expected; with no handler and no
        /// FixedResponse, ProcessChar treats any received byte as completing the command.
        /// </summary>
        protected internal ReceiverCommand(string commandId, string command, Func<ReceiverReplyArgs, ParseResult> handler = null)
        {
            AsciiCommand = command;
            CommandId = commandId;
            _handler = handler;
            Timeout = TimeSpan.FromMilliseconds(1250);
            HasReply = true;
        }

        /// <summary>
        /// The command completes only when this exact character sequence arrives, one character at
        /// a time.
        /// </summary>
        protected internal ReceiverCommand(string commandId, string command, string fixedReply)
            : this(commandId, command)
        {
            FixedResponse = fixedReply;
        }

        /// <summary>
        /// Chains with a null string so AsciiCommand stays null and OnSend takes the binary path;
        /// IsBinary is set only for a non-null array.
        /// </summary>
        protected internal ReceiverCommand(string commandId, byte[] command, Func<ReceiverReplyArgs, ParseResult> handler = null)
            : this(commandId, (string)null, handler)
        {
            BinaryCommand = command;
            if (BinaryCommand != null)
            {
                IsBinary = true;
            }
        }

        #endregion

        #region properties
        /// <summary>
        /// The getter creates an empty list on first read, so reading it never yields null;
        /// assigning null brings lazy creation back.
        /// </summary>
        protected List<Char> ResponseData
        {
            get { return _responseData ?? (_responseData = new List<char>()); }
            set { _responseData = value; }
        }

        /// <summary>
        /// Position in FixedResponse of the next expected character; while matching it equals the
        /// number of stored characters.
        /// </summary>
        protected int ResponseIndex { get; set; }

        public virtual string ResponseString { get; set; }

        public TimeSpan Timeout { get; set; }

        public bool IsBinary { get; protected set; }

        public string FixedResponse { get; protected set; }


        public bool HasReply { get; protected set; }

        public TimeSpan Elapsed => _timer.Elapsed;

        public string CommandId { get; }

        public string AsciiCommand { get; private set; }

        /// <summary>
        /// Filled by OnSend from PopulateAlternateAsciiCommands and read with the port being
        /// configured as the key.
        /// </summary>
        public Dictionary<Hemisphere.Port, string> AlternateAsciiCommands { get; private set; }

        public byte[] BinaryCommand { get; private set; }

        public bool FailSilently { get; set; }
        #endregion

        #region methods
        /// <summary>
        /// Compares by CommandId alone. Equals(object) also requires the same runtime type and, for
        /// Hemisphere ASCII commands, the same PortName, so two such commands with one id but
        /// different ports are unequal while sharing a hash code.
        /// </summary>
        protected bool Equals(ReceiverCommand other)
        {
            return CommandId == other.CommandId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            var hemCommand = obj as HemisphereAsciiCommand;
            if (hemCommand != null)
            {
                var selfCommand = this as HemisphereAsciiCommand;
                if(selfCommand != null)
                {
                    if(hemCommand.PortName != selfCommand.PortName)
                    {
                        return false;
                    }
                }
            }
            return Equals((ReceiverCommand)obj);
        }

        /// <summary>
        /// Uses only CommandId, which keeps equal objects at equal hashes; it throws if CommandId
        /// is null.
        /// </summary>
        public override int GetHashCode()
        {
            return CommandId.GetHashCode();
        }

        protected void UpdateCommand(string command)
        {
            AsciiCommand = command;
        }

        protected void UpdateCommand(byte[] binaryData)
        {
            BinaryCommand = binaryData;
        }


        /// <summary>
        /// The timer is restarted before anything is written, so Elapsed measures from the send. On
        /// the alternate-port path, the entry for PortToConfigure must exist after repopulating.
        /// The base PopulateAlternateAsciiCommands returns an empty dictionary, so without a
        /// subclass override the lookup throws KeyNotFoundException.
        /// </summary>
        protected internal virtual void OnSend(IGnssReceiver receiver, bool originatesAtConfiguration)
        {
            var dataProvider = receiver.DataProvider;
            
            StartTimer();
            OriginatesAtConfiguration = originatesAtConfiguration;
            var hemReceiver = receiver as HemisphereReceiver;
            if (originatesAtConfiguration && hemReceiver != null && hemReceiver.ConnectedPort != hemReceiver.PortToConfigure)
            {
                if (AlternateAsciiCommands == null || !AlternateAsciiCommands.ContainsKey(hemReceiver.PortToConfigure))
                {
                    AlternateAsciiCommands = PopulateAlternateAsciiCommands(CommandId, AsciiCommand);
                }
                dataProvider.SendCommand(AlternateAsciiCommands[hemReceiver.PortToConfigure]);
            }
            else
            {
                // ASCII text takes precedence over binary data, and an empty string counts as
                // absent; if neither is set, InvalidOperationException is thrown.
                if (!string.IsNullOrEmpty(AsciiCommand))
                {
                    dataProvider.SendCommand(AsciiCommand);
                }
                else if (BinaryCommand != null)
                {
                    dataProvider.SendCommand(BinaryCommand);
                }
                else
                {
                    throw new InvalidOperationException("Command was empty");
                }
            }
        }

        public bool OriginatesAtConfiguration { get; private set; }

        internal void StartTimer()
        {
            _timer.Restart();
        }


        /// <summary>
        /// Set when the first reply character matches: the offset is the reply's age at that
        /// moment, and the stopwatch then keeps counting across later reply chunks.
        /// GetCurrentElapsed sums the two, and both are cleared when leftover bytes are handed
        /// back.
        /// </summary>
        private TimeSpan _timeOffset;
        private Stopwatch _stopwatch;
        /// <summary>
        /// Counts timeout extensions granted; it is only incremented, so an instance gets one 150
        /// ms extension in its life.
        /// </summary>
        private int _timeouts;

        /// <summary>
        /// Args already marked handled are refused with a warning. A supplied handler decides
        /// everything. Otherwise each byte goes through ProcessChar, and any bytes not belonging to
        /// the command replace the args' data afterwards.
        /// </summary>
        public virtual ParseResult TryParse(ReceiverReplyArgs args)
        {
            if (args.Handled)
            {
                args.Logger.WarnFormatted("{0} received reply args {1} that were handled previously", this, args);
                return ParseResult.Unhandled;
            }
            if (_handler != null)
            {
                return _handler(args);
            }

            // Text input is turned into one byte per char by narrowing each char to its low byte.
            var data = args.BinaryData ?? new byte[args.AsciiData.Length].Select((b, i) => (byte)args.AsciiData[i]).ToArray();

            // Holds the outcome of the last byte only. Example with FixedResponse "$>\r\n": the
            // reply "$>\r\nX" yields Handled three times, Complete, then CompleteWithRemainder for
            // 'X', which is kept as unhandled. The method returns CompleteWithRemainder and leaves
            // the args holding just "X".
            var result = ParseResult.Unhandled;
            foreach (var ch in data)
            {
                var localResult = ProcessChar((char)ch, args);
                switch (localResult)
                {
                    case ParseResult.Unhandled:
                        HandleUnprocessedData((char)ch, args);
                        result = localResult;
                        break;
                    case ParseResult.Handled:
                    case ParseResult.PartiallyHandled:
                        // Only the first matching character in a match captures the time offset
                        // and starts the stopwatch.
                        if (_stopwatch == null)
                        {
                            _timeOffset = args.Elapsed;
                            _stopwatch = Stopwatch.StartNew();
                        }
                        result = localResult;
                        break;
                    case ParseResult.Complete:
                        result = localResult;
                        break;
                    case ParseResult.CompleteWithRemainder:
                        HandleUnprocessedData((char)ch, args);
                        result = localResult;
                        break;
                    case ParseResult.UnhandledWithRemainder:
                    // A partial match was abandoned: earlier matched characters go to unhandled
                    // data ahead of the current one, keeping their order. Example: "$>Z" leaves
                    // "$>Z" unhandled and the overall result Unhandled.
                    case ParseResult.FailedCommandId:
                        HandleUnprocessedResponseData(args);
                        HandleUnprocessedData((char)ch, args);
                        result = ParseResult.Unhandled;
                        break;
                    case ParseResult.Failed:
                        result = localResult;
                        break;
                    default:
                        // Reached only if an override of ProcessChar returns a value outside the
                        // enumeration.
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Uses the match stopwatch if a match has started in this or an earlier chunk;
            // otherwise the reply's own age.
            var elapsed = _stopwatch != null ? _stopwatch.Elapsed : args.Elapsed;

            // For "A$>\r\n", 'A' is unhandled but the rest completes, so the args are rewritten to
            // "A" and CompleteWithRemainder lets the caller pass it on.
            if (result == ParseResult.Complete && args.UnhandledData.Count > 0)
            {
                args.UpdateToUnhandledData(_timeOffset + elapsed);
                _timeOffset = TimeSpan.Zero;
                _stopwatch = null;
                return ParseResult.CompleteWithRemainder;
            }

            if (result == ParseResult.Complete)
            {
                return result;
            }
            // When the reply is not complete but has leftovers, the args are rewritten to them and
            // Handled is reported as PartiallyHandled.
            if (args.UnhandledData.Count > 0)
            {
                args.UpdateToUnhandledData(_timeOffset + elapsed);
                _timeOffset = TimeSpan.Zero;
                _stopwatch = null;
                if (result == ParseResult.Handled)
                {
                    return ParseResult.PartiallyHandled;
                }
            }
            return result;
        }

        /// <summary>
        /// Hook for each byte not claimed by the command; the default appends it, narrowed to a
        /// byte, to the args' unhandled data.
        /// </summary>
        protected virtual void HandleUnprocessedData(char ch, ReceiverReplyArgs args)
        {
            args.UnhandledData.Add((byte)ch);
        }

        /// <summary>
        /// Flushes an abandoned matched prefix into unhandled data and restarts matching at index
        /// zero.
        /// </summary>
        protected virtual void HandleUnprocessedResponseData(ReceiverReplyArgs args)
        {
            if (ResponseData != null && ResponseData.Count > 0)
            {
                foreach (var d in ResponseData)
                {
                    args.UnhandledData.Add((byte)d);
                }

                ResponseData.Clear();
                ResponseIndex = 0;
            }
        }

        /// <summary>
        /// Builds the characters matched so far into one string.
        /// </summary>
        protected string GetResponseString()
        {
            var b = new StringBuilder();
            foreach (var c in ResponseData)
            {
                b.Append(c);
            }

            return b.ToString();
        }



        /// <summary>
        /// Compares each character with the next expected one in FixedResponse. It returns Handled
        /// for inner matches and Complete on the last one, and CompleteWithRemainder for anything
        /// after a full match. A break in a partial match gives FailedCommandId, and a character
        /// before any match gives Unhandled. The breaking character is not retried as the start of
        /// a new match, so "$$&gt;\r\n" does not complete.
        /// </summary>
        protected virtual ParseResult ProcessChar(char ch, ReceiverReplyArgs args)
        {
            // Every byte then returns Complete and logs this warning.
            if (string.IsNullOrEmpty(FixedResponse))
            {
                args.Logger.WarnFormatted("{0} didn't have a command handler or a default response.  Assuming ANY data received completes the command", this);
                return ParseResult.Complete;
            }

            if (ResponseIndex < FixedResponse.Length && ch == FixedResponse[ResponseIndex])
            {
                if (ResponseData == null)
                {
                    ResponseData = new List<char>();
                    ResponseIndex = 0;
                }

                ResponseData.Add(ch);
                ResponseIndex++;

                if (ResponseIndex == FixedResponse.Length)
                {
                    return ParseResult.Complete;
                }
                return ParseResult.Handled;
            }
            if (ResponseData != null && ResponseIndex == FixedResponse.Length)
            {
                return ParseResult.CompleteWithRemainder;
            }
            if (ResponseData != null && ResponseIndex > 0)
            {
                return ParseResult.FailedCommandId;
            }
            return ParseResult.Unhandled;
        }

        /// <summary>
        /// Gives the trimmed ASCII text; otherwise the id with hyphen-separated hex bytes;
        /// otherwise the id with the runtime type name.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(AsciiCommand))
            {
                return $"{AsciiCommand.Trim()}";
            }
            if (BinaryCommand != null)
            {
                return $"{CommandId}-[{BitConverter.ToString(BinaryCommand)}]";
            }
            return $"{CommandId}-{GetType().Name}"; ;
        }

        /// <summary>
        /// Time since the reply's first matched character, measured on the reply timeline; zero
        /// when no match is in progress.
        /// </summary>
        protected TimeSpan GetCurrentElapsed()
        {
            if (_stopwatch != null)
            {
                return _timeOffset + _stopwatch.Elapsed;
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Returns extra time to wait. If characters are matched but incomplete, the first call
        /// grants 150 ms. Later calls log the held bytes, release them to unhandled data, clear
        /// them and return zero. With nothing held it returns zero, and it reads the field directly
        /// so no list is created.
        /// </summary>
        public virtual TimeSpan OnTimeout(ReceiverReplyArgs unhandledData)
        {
            if (_responseData != null && _responseData.Count > 0)
            {
                if (_timeouts < 1)
                {
                    _timeouts++;
                    return TimeSpan.FromMilliseconds(150);
                }
                else
                {
                    unhandledData.Logger.WarnFormatted("{0} released '{1}' as unhandled data after timeout", this, BitConverter.ToString(_responseData.Select(c => (byte)c).ToArray()));
                    foreach (var d in _responseData)
                    {
                        unhandledData.UnhandledData.Add((byte)d);
                    }

                    _responseData.Clear();
                }
                
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Maps each port to the command text for that port; the base returns an empty dictionary,
        /// so subclasses used on the alternate-port path must supply entries.
        /// </summary>
        public virtual Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            return new Dictionary<Port, string>();
        }
        #endregion
    }
}
