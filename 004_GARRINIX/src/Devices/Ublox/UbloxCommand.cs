using System;
using System.Collections.Generic;
using System.Linq;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// A UBX message: B5 62, class, id, little-endian length, payload, then the 8-bit Fletcher
    /// checksum over class to payload. The reply is matched according to
    /// <see cref="CommandAcknowledgementReplyType"/>; bytes of other messages are handed back as
    /// unhandled data.
    /// </summary>
    public class UbloxCommand : ReceiverCommand
    {
        public const byte SyncChar1 = 0xB5;
        public const byte SyncChar2 = 0x62;
        public const byte AckClass = 0x05;
        public const byte AckAckId = 0x01;
        public const byte AckNakId = 0x00;

        /// <summary>
        /// Sync characters, class, id and length come before the payload.
        /// </summary>
        private const int HeaderLength = 6;

        private readonly byte _msgClass;
        private readonly byte _msgId;
        private byte[] _payload;
        private bool _replyDataReceived;

        public UbloxCommand(string name, byte msgClass, byte msgId, ushort length, byte[] payload)
            : base(name, CreateFrame(msgClass, msgId, length, payload))
        {
            _msgClass = msgClass;
            _msgId = msgId;
            _payload = payload;
            CommandReplyDataResult = new DeviceCommandResult(name);
        }

        public UbloxResponse CommandAcknowledgementReplyType { get; set; }

        /// <summary>
        /// Null until an ACK-ACK (true) or ACK-NAK (false) for this message arrives.
        /// </summary>
        public bool? Acknowledged { get; private set; }

        /// <summary>
        /// Completes when a reply with the command's class and id has been read by
        /// <see cref="OnPayloadReceived"/>.
        /// </summary>
        public DeviceCommandResult CommandReplyDataResult { get; }

        /// <summary>
        /// Reads the payload of the reply with the command's class and id; false fails the command.
        /// </summary>
        protected virtual bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            return true;
        }

        /// <summary>
        /// Returns a copy of the payload.
        /// </summary>
        protected byte[] GetPayload()
        {
            return (byte[])_payload.Clone();
        }

        /// <summary>
        /// Replaces the payload and rebuilds the frame that is sent.
        /// </summary>
        protected void UpdatePayload(byte[] payload)
        {
            _payload = payload;
            UpdateCommand(CreateFrame(_msgClass, _msgId, (ushort)payload.Length, payload));
        }

        public override ParseResult TryParse(ReceiverReplyArgs args)
        {
            if (args.Handled)
            {
                args.Logger.WarnFormatted("{0} received reply args {1} that were handled previously", this, args);
                return ParseResult.Unhandled;
            }

            var data = args.BinaryData ?? args.AsciiData.Select(c => (byte)c).ToArray();
            var handled = false;
            var result = ParseResult.Unhandled;
            foreach (var b in data)
            {
                // Once the reply is matched the rest of the data belongs to others.
                if (result == ParseResult.Complete || result == ParseResult.Failed)
                {
                    args.UnhandledData.Add(b);
                    continue;
                }

                var byteResult = ProcessByte(b, args);
                if (byteResult == ParseResult.Handled)
                {
                    handled = true;
                }
                else if (byteResult != ParseResult.Unhandled)
                {
                    result = byteResult;
                }
            }

            // The args keep only the bytes that are not part of the reply.
            if (args.UnhandledData.Count > 0 || result == ParseResult.Failed)
            {
                args.UpdateToUnhandledData();
                if (result == ParseResult.Complete)
                {
                    return ParseResult.CompleteWithRemainder;
                }

                if (result == ParseResult.Unhandled && handled)
                {
                    return ParseResult.PartiallyHandled;
                }

                return result;
            }

            if (result == ParseResult.Unhandled && handled)
            {
                return ParseResult.Handled;
            }

            return result;
        }

        /// <summary>
        /// Collects one byte of a UBX frame in ResponseData. Returns Handled while the frame may
        /// be the reply, Complete or Failed when the reply ends, and Unhandled for a byte (and the
        /// bytes collected before it) that is not part of the reply.
        /// </summary>
        private ParseResult ProcessByte(byte b, ReceiverReplyArgs args)
        {
            var count = ResponseData.Count;
            if ((count == 0 && b != SyncChar1) || (count == 1 && b != SyncChar2))
            {
                HandleUnprocessedResponseData(args);
                if (b == SyncChar1)
                {
                    ResponseData.Add((char)b);
                    return ParseResult.Handled;
                }

                HandleUnprocessedData((char)b, args);
                return ParseResult.Unhandled;
            }

            ResponseData.Add((char)b);
            count++;

            // The id is known: keep only the reply types this command waits for.
            if (count == 4 && !IsExpectedMessage((byte)ResponseData[2], (byte)ResponseData[3]))
            {
                HandleUnprocessedResponseData(args);
                return ParseResult.Unhandled;
            }

            if (count < HeaderLength)
            {
                return ParseResult.Handled;
            }

            var length = ResponseData[4] | (ResponseData[5] << 8);
            if (count < HeaderLength + length + 2)
            {
                return ParseResult.Handled;
            }

            var frame = ResponseData.Select(c => (byte)c).ToArray();
            var checksum = CalculateChecksum(frame, 2, length + 4);
            if (frame[count - 2] != checksum[0] || frame[count - 1] != checksum[1])
            {
                args.Logger.WarnFormatted("{0} received a UBX frame with a bad checksum [{1}]", this, BitConverter.ToString(frame));
                HandleUnprocessedResponseData(args);
                return ParseResult.Unhandled;
            }

            var payload = frame.Skip(HeaderLength).Take(length).ToList();
            if (frame[2] == AckClass)
            {
                // An acknowledgement of another message is left for that message's command.
                if (length < 2 || payload[0] != _msgClass || payload[1] != _msgId)
                {
                    HandleUnprocessedResponseData(args);
                    return ParseResult.Unhandled;
                }

                ResponseData.Clear();
                return OnAcknowledgement(frame[3] == AckAckId, args);
            }

            ResponseData.Clear();
            return OnReplyData(payload, args);
        }

        private bool IsExpectedMessage(byte msgClass, byte msgId)
        {
            if (msgClass == AckClass && (msgId == AckAckId || msgId == AckNakId))
            {
                return CommandAcknowledgementReplyType != UbloxResponse.MatchedCommandId;
            }

            return msgClass == _msgClass && msgId == _msgId &&
                   CommandAcknowledgementReplyType != UbloxResponse.StandardAcknowledgement;
        }

        private ParseResult OnAcknowledgement(bool acknowledged, ReceiverReplyArgs args)
        {
            Acknowledged = acknowledged;
            if (!acknowledged)
            {
                args.Logger.WarnFormatted("{0} was not acknowledged", this);
                CommandReplyDataResult.Complete(new ReceiverCommandFailedException("UBX message was not acknowledged", this), false);
                return ParseResult.Failed;
            }

            // A poll is complete once both its reply and the acknowledgement have arrived.
            if (CommandAcknowledgementReplyType == UbloxResponse.CommandIdReplyAndStandardAcknowledgement && !_replyDataReceived)
            {
                return ParseResult.Handled;
            }

            return ParseResult.Complete;
        }

        private ParseResult OnReplyData(List<byte> payload, ReceiverReplyArgs args)
        {
            if (!OnPayloadReceived(payload, args.Logger))
            {
                args.Logger.WarnFormatted("{0} could not read the reply payload [{1}]", this, BitConverter.ToString(payload.ToArray()));
                CommandReplyDataResult.Complete(new ReceiverCommandFailedException("UBX reply could not be read", this), false);
                return ParseResult.Failed;
            }

            _replyDataReceived = true;
            CommandReplyDataResult.Complete(false);
            if (CommandAcknowledgementReplyType == UbloxResponse.CommandIdReplyAndStandardAcknowledgement && Acknowledged != true)
            {
                return ParseResult.Handled;
            }

            return ParseResult.Complete;
        }

        /// <summary>
        /// Builds the frame: sync characters, class, id, little-endian length, payload and checksum.
        /// </summary>
        private static byte[] CreateFrame(byte msgClass, byte msgId, ushort length, byte[] payload)
        {
            var frame = new List<byte> { SyncChar1, SyncChar2, msgClass, msgId };
            frame.AddRange(EndianAwareBitConverter.GetBytes(length, Endianness.LittleEndian));
            frame.AddRange(payload);
            frame.AddRange(CalculateChecksum(frame.ToArray(), 2, frame.Count - 2));
            return frame.ToArray();
        }

        /// <summary>
        /// 8-bit Fletcher checksum (CK_A, CK_B) over count bytes from offset.
        /// </summary>
        private static byte[] CalculateChecksum(byte[] data, int offset, int count)
        {
            byte ckA = 0;
            byte ckB = 0;
            for (var i = offset; i < offset + count; i++)
            {
                ckA += data[i];
                ckB += ckA;
            }

            return new[] { ckA, ckB };
        }
    }
}
