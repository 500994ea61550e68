/*
 * Polls a port configuration and reads fixed-offset fields from a reply of at least 20 bytes.
 * Integer fields are converted with EndianAwareBitConverter from an array copy. Bytes 1, 4 to 7
 * and 16 onward are not read.
 */
using System.Collections.Generic;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class PollPortConfigCommand : ConfigureUbloxCommand
    {
        public const byte CfgPrtId = 0x00;

        public PollPortConfigCommand() : base(CfgPrtId, new byte[0], "POLL-PRT")
        {
            CommandAcknowledgementReplyType = UbloxResponse.CommandIdReplyAndStandardAcknowledgement;
        }

        protected override bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            // A null or short reply is rejected and leaves the previous values in place.
            if (receivedPayload == null || receivedPayload.Count < 20)
            {
                return false;
            }

            var d = receivedPayload.ToArray();
            PortID = receivedPayload[0];
            TxReady = SELVEREN.Common.EndianAwareBitConverter.ToInt16(d, 2);
            BaudRate = SELVEREN.Common.EndianAwareBitConverter.ToInt32(d, 8);
            // The two protocol masks are read as signed 16-bit values and cast to their flag
            // enums, so every bit pattern is kept, whether or not it is named.
            InProtoMask = (InProtoMask)SELVEREN.Common.EndianAwareBitConverter.ToInt16(d, 12);
            OutProtoMask = (OutPortProtoMask)SELVEREN.Common.EndianAwareBitConverter.ToInt16(d, 14);
            return true;
        }

        public byte? PortID { get; private set; }
        public short? TxReady { get; private set; }
        public int? BaudRate { get; private set; }
        public InProtoMask? InProtoMask { get; private set; }
        public OutPortProtoMask? OutProtoMask { get; private set; }
    }
}
