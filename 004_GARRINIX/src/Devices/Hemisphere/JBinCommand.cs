/*
 * Either enables one binary output message at a rate, or, as the Handler message, stays subscribed
 * to incoming data and decodes binary frames from it. In Handler mode, TryParse runs the base
 * ASCII parse first and remaps its end results, resetting the binary state machine on each one.
 * ProcessChar feeds characters through a state machine that matches "$BIN", reads a 4-byte id and
 * length header, collects the rest of the frame and expects CR LF. Completed frames are decoded on
 * a worker task. Bin1 position data goes to the receiver's position handler, and any other id goes
 * to its unhandled-data callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Hemisphere
{
	internal class JBinCommand : HemisphereAsciiCommand
	{
		/// <summary>
		/// This is the starting target when "$BIN" is matched. It must exceed 4 so the completion
		/// check cannot fire before the header's real length replaces it.
		/// </summary>
		private const int MinDataLength = 16;

		private readonly HemisphereBinaryMessages _message;
		private ReceiverUpdateRates _rate;

		/// <summary>
		/// Serializes ProcessChar so the state machine, Data and _dataLength are changed by one
		/// caller at a time.
		/// </summary>
		private readonly object _gate = new object();
		/// <summary>
		/// Set only when the Handler command is sent. Decoded frames are dropped while it is null.
		/// </summary>
		private HemisphereReceiver _receiver;
		/// <summary>
		/// The number of bytes to collect in the Data state: the 4 header bytes, plus the reported
		/// payload length, plus 2.
		/// </summary>
		private int _dataLength;

		public JBinCommand(HemisphereBinaryMessages message, ReceiverUpdateRates rate) : base(
			"JBIN" + (int) message, $"$JBIN,{(int) message},{rate.AsHemisphereString()}\r\n")
		{
			_rate = rate;
			_message = message;
			// Only non-Handler messages get the bare acknowledgement as their fixed reply.
			if (message == HemisphereBinaryMessages.Handler)
			{
				//there should be no timeout
				Timeout = TimeSpan.Zero;
			}
			else
			{
				FixedResponse = "$>\r\n";
			}
		}

        public HemisphereBinaryMessages Message => _message;

        public ReceiverUpdateRates Rate
		{
			get => _rate;
			// Setting the rate rebuilds the command text at once, so AtRate and direct assignment
			// behave the same.
			set
			{
				_rate = value;
				UpdateCommand();
			}
		}
		public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			throw new NotImplementedException();
		}

		public JBinCommand AtRate(ReceiverUpdateRates rate)
		{
			Rate = rate;
			return this;
		}

		public void UpdateCommand()
		{
			UpdateCommand("$" + CommandId + "," + (int)_message + "," + _rate.AsHemisphereString() + "\r\n");
		}

		public BinaryParseState BinaryState { get; protected set; }
		protected List<byte> Data { get; set; }

		/// <summary>
		/// In Handler mode, sending only records the receiver and logs, and the base send step is
		/// skipped. Other messages use the base behavior.
		/// </summary>
		protected internal override void OnSend(IGnssReceiver receiver, bool originatesAtConfiguration)
		{
			if (_message == HemisphereBinaryMessages.Handler)
			{
				receiver.Logger.Info("Configured hemisphere binary handler");
				_receiver = (HemisphereReceiver)receiver;
			}
			else
				base.OnSend(receiver, originatesAtConfiguration);
		}

		/// <summary>
		/// Complete becomes Handled, and CompleteWithRemainder becomes PartiallyHandled, so the
		/// handler is never reported finished. Both failure kinds become Unhandled. Each of these
		/// three cases resets to waiting for '$', and any other result passes through unchanged.
		/// </summary>
		public override ParseResult TryParse(ReceiverReplyArgs args)
		{
			if (_message != HemisphereBinaryMessages.Handler)
				return base.TryParse(args);

			//if we are here, we are subscribed to all incoming messages, but when we are calling on-send and we are looking for the complete command to be returned, we need to let it wrap-up before we start parsing all binary data
			//also, this sets theh binary state to await start of sequence because it was cleared in the base.parse
			var returnValue = base.TryParse(args);
			if (returnValue == ParseResult.Complete)
			{
				//just received a complete response
				returnValue = ParseResult.Handled;

				ResetState();
			}
			else if (returnValue == ParseResult.CompleteWithRemainder)
			{
				returnValue = ParseResult.PartiallyHandled;

				ResetState();
			}
			else if (returnValue == ParseResult.Failed || returnValue == ParseResult.FailedCommandId)
			{
				args.Logger.Warn("Failed parsing binary data");
				returnValue = ParseResult.Unhandled;

				ResetState();
			}

			return returnValue;
		}

		/// <summary>
		/// Clears the base ASCII state and, by default, the collected reply text, then waits for
		/// the next '$'.
		/// </summary>
		private void ResetState(bool clearResponseData = true)
		{
			State = ParseState.None;
			if (clearResponseData)
				ResponseData.Clear();
			BinaryState = BinaryParseState.AwaitStartOfSequence;
		}

		protected override ParseResult ProcessChar(char ch, ReceiverReplyArgs args)
		{
			if (_message != HemisphereBinaryMessages.Handler)
				return base.ProcessChar(ch, args);

			// Timing includes time spent waiting for the lock. Calls taking more than 10 ms are
			// logged with the character and the current binary state.
			var debugWatch = Stopwatch.StartNew();
			const double debugWarnThresholdMs = 10.0;
			try
			{
				lock (_gate)
				{
					var parseResult = HandleBinaryData(ch, args);
					return parseResult;
				}
			}
			finally
			{
				if (debugWatch.ElapsedMilliseconds > debugWarnThresholdMs)
				{
					args.Logger.WarnFormatted("It took {0} ms to process {1} at state {2}", debugWatch.ElapsedMilliseconds, ch, BinaryState);
				}
			}
		}

		/// <summary>
		/// Each accepted character returns Handled. A mismatch after '$' returns FailedCommandId
		/// and goes back to waiting, and the mismatching character is not itself checked as a new
		/// '$'.
		/// </summary>
		private ParseResult HandleBinaryData(char ch, ReceiverReplyArgs args)
		{
			switch (BinaryState)
			{
				case BinaryParseState.AwaitStartOfSequence:
					if (ch == '$')
					{
						ResponseData.Add(ch);
						BinaryState = BinaryParseState.B;
						return ParseResult.Handled;
					}

					return ParseResult.Unhandled;

				case BinaryParseState.B:
					if (ch == 'B')
					{
						ResponseData.Add(ch);
						BinaryState = BinaryParseState.I;
						return ParseResult.Handled;
					}

					BinaryState = BinaryParseState.AwaitStartOfSequence;
					return ParseResult.FailedCommandId;

				case BinaryParseState.I:
					if (ch == 'I')
					{
						ResponseData.Add(ch);
						BinaryState = BinaryParseState.N;
						return ParseResult.Handled;
					}

					BinaryState = BinaryParseState.AwaitStartOfSequence;
					return ParseResult.FailedCommandId;

				case BinaryParseState.N:
					if (ch == 'N')
					{
						// ResponseData is cleared once "$BIN" is matched, so binary bytes are
						// never added to the ASCII reply text.
						ResponseData.Clear();
						BinaryState = BinaryParseState.Data;
						Data = new List<byte>();
						_dataLength = MinDataLength;
						return ParseResult.Handled;
					}
					args.Logger.WarnFormatted("Failed parsing binary response on character '{0}'", ch);
					BinaryState = BinaryParseState.AwaitStartOfSequence;
					return ParseResult.FailedCommandId;
				case BinaryParseState.Data:
				{
					// Length is checked before a byte is added, so the character arriving after
					// the last collected byte is the one tested for CR.
					if (Data.Count == _dataLength)
					{
						//received expected length of data and now need a carriage return and a line feed
						var messageData = Data.ToArray();

						// Without a CR, the finished frame is still dispatched below; only the
						// line-feed step is skipped.
						if (ch != '\r')
						{
							args.Logger.WarnFormatted("Completed binary data at length {0} but the following byte was not a carriage return but was {1:X2} ({2}) ARGS: {3}", _dataLength, (byte) ch, ch, args);
							BinaryState = BinaryParseState.AwaitStartOfSequence;
						}
						else
						{
							BinaryState = BinaryParseState.LineFeed;
						}

						//clearing here because the <LF> character will come from an async task and will take place after the data has been cleared
						Data.Clear();
						// The frame is decoded on a worker task, so decoding may overlap with
						// parsing of the characters that follow.
						Task.Run(() => { HandleBinaryData(messageData, args.Logger); });

						return ParseResult.Handled;
					}

					//still haven't collected all of the data
					Data.Add((byte) ch);
					// BitConverter reads the id and the length in the platform's byte order.
					if (Data.Count == 4)
					{
						//we just collected the message id and the data length
						var msg = new BinaryMessageHeader
						{
							ID = BitConverter.ToUInt16(Data.ToArray(), 0),
							DataLength = BitConverter.ToUInt16(Data.ToArray(), 2),
						};
						// For example, a reported payload length of 52 gives 52 + 4 + 2 = 58 bytes
						// to collect.
						_dataLength = msg.DataLength + 4 + 2; //header data size plus message data size plus the checksum length and termination so we can exit this state
						// Totals above 358 bytes are rejected, which means payload lengths above
						// 352 are refused before any more bytes are collected.
						if (_dataLength > 358)
						{
							args.Logger.WarnFormatted("Binary message ID {0} reported an invalid data length {1}", msg.ID, msg.DataLength);
							//invalid length, error out
							ResetState();
							return ParseResult.FailedCommandId;
						}
					}

					return ParseResult.Handled;
				}
				case BinaryParseState.LineFeed:
					BinaryState = BinaryParseState.AwaitStartOfSequence;
					if (ch != '\n')
					{
						args.Logger.WarnFormatted("Completed binary packet but the ending byte was not a line feed but was {1:X2} ({2}) ARGS: {3}", _dataLength, (byte) ch, ch, args);
						return ParseResult.Unhandled;
					}
					return ParseResult.Handled;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Rechecks the frame length against its own header before anything else is read. Bin1 data
		/// is decoded from the bytes after the 4-byte header, while any other id passes the whole
		/// frame, header included, to the receiver.
		/// </summary>
		protected void HandleBinaryData(byte[] data, ILogger logger)
		{
			var headerData = new BinaryMessageHeader
			{
				ID = BitConverter.ToUInt16(data, 0),
				DataLength = BitConverter.ToUInt16(data, 2)
			};
			var messageId = (HemisphereBinaryMessages)headerData.ID;

			if (data.Length != headerData.DataLength + 4 + 2)
			{
				// The logged received count subtracts the 6 header and trailer bytes, so both
				// numbers compare payload lengths.
				logger.WarnFormatted("Expected data length {1} but received {2} bytes: [{0}]", BitConverter.ToString(data), headerData.DataLength, data.Length - 4 - 2);
				return;
			}

			var messageData = data.SubArray(4, headerData.DataLength + 2);

			if (messageId == HemisphereBinaryMessages.Bin1)
				HandleBinary1MessageData(messageData, logger);
			else if (_receiver != null)
				_receiver.OnUnhandledBinaryDataReceived(headerData, data);
		}

		private void HandleBinary1MessageData(byte[] messageData, ILogger logger)
		{
			if (messageData.Length < 54)
			{
				logger.WarnFormatted("Failed to parse binary 1 message data {0}", BitConverter.ToString(messageData));
				return;
			}
			// Fields are read at fixed offsets with no gaps: two single bytes, a UInt16 at 2,
			// doubles at 4, 12 and 20, singles every 4 bytes from 28 to 44, then UInt16s at 48 and
			// 50.
			var msg = new Binary1Message
			{
				AgeOfDifferential = messageData[0],
				NumberOfSatellites = messageData[1],
				GpsWeek = BitConverter.ToUInt16(messageData, 2),
				GpsTimeOfWeek = BitConverter.ToDouble(messageData, 4),
				Latitude = BitConverter.ToDouble(messageData, 12),
				Longitude = BitConverter.ToDouble(messageData, 20),
				Height = BitConverter.ToSingle(messageData, 28),
				VelocityNorth = BitConverter.ToSingle(messageData, 32),
				VelocityEast = BitConverter.ToSingle(messageData, 36),
				VelocityUp = BitConverter.ToSingle(messageData, 40),
				StandardDeviationOfResiduals = BitConverter.ToSingle(messageData, 44),
				NavMode = BitConverter.ToUInt16(messageData, 48),
				LongAgeOfDifferential = BitConverter.ToUInt16(messageData, 50),
			};

			_receiver?.HandleBinaryPositionData(msg, GetCurrentElapsed(), messageData);
		}

		/// <summary>
		/// An ASCII field is only logged, and it is still reported as handled.
		/// </summary>
		protected override bool OnFieldParsed(string fieldData, int fieldIndex, ILogger logger)
		{
			logger.WarnFormatted("JBIN parsed a field {0}", fieldData);
			return true;
		}

		/// <summary>
		/// Each letter state names the character it waits for next. Data collects the frame body,
		/// and LineFeed expects the closing '\n'.
		/// </summary>
		public enum BinaryParseState
		{
			AwaitStartOfSequence = 0,
			B = 1,
			I = 2,
			N = 3,
			Data = 4,
			LineFeed = 5,
		}
	}
}
