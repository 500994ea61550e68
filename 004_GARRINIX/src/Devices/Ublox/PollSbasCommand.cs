/*
 * Polls the SBAS configuration and turns the two scan-mode masks into a list of PRN numbers plus
 * an auto-scan flag. ScanMode2 bits 0 to 6 map to PRNs 152 to 158, and ScanMode1 bits 0 to 31 map
 * to PRNs 120 to 151. The 152 range is therefore added to the list first. Every property stays
 * null until a reply of at least 8 bytes is parsed.
 */
using System.Collections.Generic;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class PollSbasCommand : ConfigureUbloxCommand
    {
        public PollSbasCommand() : base(ConfigureSbasCommand.CfgSbasId, new byte[0], "POLL-SBAS")
        {
            CommandAcknowledgementReplyType = UbloxResponse.CommandIdReplyAndStandardAcknowledgement;
        }

        protected override bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            if (receivedPayload == null || receivedPayload.Count < 8)
            {
                return false;
            }

            // Only bit 0 of the first byte decides Enabled.
            Enabled = receivedPayload[0].IsBitSet(0);
            Usage = (SbasUsage)receivedPayload[1];
            MaxSBASTracking = receivedPayload[2];
            var prns = new List<int>();


            // 152-158 scan mode 2
            var offset = 152;
            ScanMode2 = receivedPayload[3];
            // Bit 7 of byte 3 is not examined. For example, 0x05 adds PRNs 152 and 154.
            for (var i = 0; i < 7; i++)
            {
                if (ScanMode2.Value.IsBitSet(i))
                {
                    prns.Add(offset);
                }

                offset++;
            }

            // scanmode 1
            ScanMode1 = EndianAwareBitConverter.ToUInt32(receivedPayload.ToArray(), 4);

            // 120-151 pnr
            offset = 120;
            // For example, a ScanMode1 of 0x00000003 adds PRNs 120 and 121.
            for (var i = 0; i < 32; i++)
            {
                if (((ScanMode1.Value >> i) & 0x01) != 0)
                {
                    prns.Add(offset);
                }

                offset++;
            }

            // Auto scan
            if (ScanMode1 == 0 && receivedPayload[3] == 0)
            {
                AutoScan = true;
            }
            else if (prns.Count > 0)
            {
                AutoScan = false;
            }


            ScannedPrns = prns;
            return true;
        }

        public uint? ScanMode1 { get; private set; }
        public byte? ScanMode2 { get; private set; }
        public int? MaxSBASTracking { get; private set; }
        public bool? AutoScan { get; private set; }
        public ICollection<int> ScannedPrns { get; private set; }
        public SbasUsage? Usage { get; private set; }
        public bool? Enabled { get; private set; }
    }
}
