/*
 * Polls the output rate of one standard NMEA message by sending the class byte and message id,
 * then stores the per-port rates from the reply. The command name includes the message, for
 * example POLL-MSG-Gga. It waits up to one second for a reply plus acknowledgement.
 */
using System.Collections.Generic;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class PollMessageConfigCommand : ConfigureUbloxCommand
    {
        public const byte CfgMsgId = 0x01;

        public UbloxNmeaMessages Message { get; private set; }

        public PollMessageConfigCommand(UbloxNmeaMessages message) : base(CfgMsgId, CreatePayload(message),
            "POLL-MSG-" + message)
        {
            Message = message;
            CommandAcknowledgementReplyType = UbloxResponse.CommandIdReplyAndStandardAcknowledgement;
            Timeout = System.TimeSpan.FromMilliseconds(1000);
        }

        private static byte[] CreatePayload(UbloxNmeaMessages message)
        {
            return new byte[]
            {
                StandardNmeaClass,
                (byte)message,
            };
        }

        private List<byte> _portSendRates;
        public IReadOnlyList<byte> PortSendRates { get { return _portSendRates; } }

        protected override bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            // The rate list is recreated before the length check, so a rejected reply leaves
            // PortSendRates empty rather than holding the previous poll's rates.
            _portSendRates = new List<byte>();
            if (receivedPayload.Count < 3)
            {
                return false;
            }

            // The first two bytes are skipped and every later byte is one port's rate, so an
            // 8-byte reply gives six rates logged as port indexes 0 to 5.
            for (var i = 2; i < receivedPayload.Count; i++)
            {
                _portSendRates.Add(receivedPayload[i]);
                logger.DebugFormatted("{0} rate port index {1}: {2} hz", Message, i - 2, receivedPayload[i]);
            }

            return true;
        }
    }
}
