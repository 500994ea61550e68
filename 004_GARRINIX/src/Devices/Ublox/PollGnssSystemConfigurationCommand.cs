/*
 * Polls the receiver's GNSS system configuration with an empty payload and turns the reply into
 * header values plus a list of per-system blocks. It reuses GnssSystemConfigurationCommand's
 * message id, so polling and setting share one id. It expects a command-id reply followed by a
 * standard acknowledgement. OnPayloadReceived fills the public properties, and they stay null
 * until a reply parses successfully.
 */
using System.Collections.Generic;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class PollGnssSystemConfigurationCommand : ConfigureUbloxCommand
    {
        public PollGnssSystemConfigurationCommand() : base(GnssSystemConfigurationCommand.CfgGnssId, new byte[0], "POLL-GNSS")
        {
            CommandAcknowledgementReplyType = UbloxResponse.CommandIdReplyAndStandardAcknowledgement;
        }

        protected override bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            // A null reply, or one shorter than the four-byte header, is rejected and leaves every
            // property unchanged.
            if (receivedPayload == null || receivedPayload.Count < 4)
            {
                return false;
            }

            MessageVersion = receivedPayload[0];
            NumberOfTrackingChannelsAvailable = receivedPayload[1];
            NumberOfTrackingChannelsToUse = receivedPayload[2];
            NumberOfConfigurationBlocks = receivedPayload[3];

            var list = new List<GnssSystemConfigBlock>();
            for (var i = 0; i < NumberOfConfigurationBlocks.Value; i++)
            {
                // Blocks are eight bytes each after the four-byte header. For block 1 the fields
                // come from payload offsets 12, 13, 14, 16 and 18, so bytes 3, 5 and 7 of each
                // block are not read. Any nonzero byte at block offset 4 counts as enabled.
                var config = new GnssSystemConfigBlock(
                    receivedPayload[4 + (8 * i)],
                    receivedPayload[5 + (8 * i)],
                    receivedPayload[6 + (8 * i)],
                    receivedPayload[8 + (8 * i)] > 0,
                    receivedPayload[10 + (8 * i)]
                    );
                logger.DebugFormatted("GNSS system: {0} Max Ch: {1} Min Ch : {2} enabled: {3} mask: {4}", config.GnssId, config.MaxTrackingChannels, config.ReservedTrackingChannels, config.Enable, config.SigCfgMask);
                list.Add(config);
            }

            // ConfigBlocks is replaced only after all blocks are parsed, so a block count of zero
            // yields an empty list rather than null.
            ConfigBlocks = list;
            return true;
        }

        public byte? NumberOfTrackingChannelsAvailable { get; private set; }
        public byte? NumberOfTrackingChannelsToUse { get; private set; }
        public byte? NumberOfConfigurationBlocks { get; private set; }
        public byte? MessageVersion { get; private set; }
        public ICollection<GnssSystemConfigBlock> ConfigBlocks { get; private set; }
    }
}
