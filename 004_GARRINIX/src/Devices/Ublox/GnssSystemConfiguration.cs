/*
 * Defines the per-constellation block and the CFG-GNSS command that serializes a set of them.
 * ConstellationConfiguration.Save builds blocks for changed constellations and passes them here
 * with the polled tracking channel count. CreatePayload turns them into bytes, which the base
 * ConfigureUbloxCommand receives with message id 0x3E.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARRINIX.Devices.Ublox
{
    public struct GnssSystemConfigBlock
    {
        public GnssSystemConfigBlock(byte gnssId, byte reservedTrackingChannels, byte maxTrackingChannels, bool enable, byte sigCfgMask) : this()
        {
            // The byte is cast to the enum without a range check, so an id with no named member is
            // kept as its raw value.
            GnssId = (GnssConstellations)gnssId;
            ReservedTrackingChannels = reservedTrackingChannels;
            MaxTrackingChannels = maxTrackingChannels;
            Enable = enable;
            SigCfgMask = sigCfgMask;
        }

        public GnssConstellations GnssId { get; private set; }
        public byte ReservedTrackingChannels { get; private set; }
        public byte MaxTrackingChannels { get; private set; }
        public bool Enable { get; private set; }
        public byte SigCfgMask { get; private set; }
    }

    public class GnssSystemConfigurationCommand : ConfigureUbloxCommand
    {
        public const byte CfgGnssId = 0x3E;
        public GnssSystemConfigurationCommand(byte numTrkChUse, params GnssSystemConfigBlock[] configBlocks) : base(CfgGnssId, CreatePayload(numTrkChUse, configBlocks), "CFG-GNSS")
        {
            CommandAcknowledgementReplyType = UbloxResponse.StandardAcknowledgement;
        }

        private static byte[] CreatePayload(byte numTrkChUse, GnssSystemConfigBlock[] configBlocks)
        {
            // The layout is four header bytes (version 0, the channel count twice, the block
            // count) followed by eight bytes per block; two blocks give 4 + 2 × 8 = 20 bytes.
            List<byte> payload = new List<byte>();
            payload.Add(0); // Message version
            payload.Add(numTrkChUse);
            payload.Add(numTrkChUse);
            payload.Add((byte)configBlocks.Length);
            foreach (GnssSystemConfigBlock block in configBlocks)
            {
                payload.Add((byte)block.GnssId);
                payload.Add(block.ReservedTrackingChannels);
                payload.Add(block.MaxTrackingChannels);
                payload.Add(0); // reserved
                payload.Add(block.Enable ? (byte)1 : (byte)0);
                payload.Add(0); // reserved
                payload.Add(block.SigCfgMask);
                payload.Add(block.SigCfgMask); // Signal config mask appears twice in this packet.
            }
            return payload.ToArray();
        }
    }
}
