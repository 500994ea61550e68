/*
 * Polls the measurement-rate configuration using ConfigureRateCommand's message id and keeps only
 * the first field of the reply.
 */
using System.Collections.Generic;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class PollUpdateRate : ConfigureUbloxCommand
    {
        public PollUpdateRate() : base(ConfigureRateCommand.RateMessageId, new byte[0], "POLL-CFG-RATE")
        {
            CommandAcknowledgementReplyType = UbloxResponse.CommandIdReplyAndStandardAcknowledgement;
        }

        protected override bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            // At least six bytes are required, but only the 16-bit value at offsets 0 and 1 is
            // stored.
            if (receivedPayload.Count < 6)
            {
                return false;
            }
            MeasurementRate = EndianAwareBitConverter.ToUInt16(receivedPayload.ToArray(), 0);
            return true;
        }

        public ushort? MeasurementRate { get; private set; }
    }
}
