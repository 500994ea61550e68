/*
 * Requests the receiver version report and completes on a reply matching the command id, allowing
 * three seconds. The reply is split into fixed-width, zero-padded fields that become the version
 * strings and the extension lines. The extension lines then decide ReceiverType.
 * ResetReceiverConfiguration.ConfigureDefaults waits on this command and reads ReceiverType to
 * choose a default profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class PollRecieverVersionCommand : UbloxCommand
    {
        public const int MonVerMsgId = 0x04;

        public string SoftwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string[] ExtentionData { get; set; }
        public UbloxReceiverType ReceiverType { get; set; }

        public PollRecieverVersionCommand()
            : base("MON-VER", 0x0A, MonVerMsgId, 0, new byte[0])
        {
            CommandAcknowledgementReplyType = UbloxResponse.MatchedCommandId;
            Timeout = System.TimeSpan.FromMilliseconds(3000);
        }

        protected override bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            // The length must be 40 plus a whole multiple of 30. For example, 100 bytes gives two
            // extension fields, while 95 bytes is rejected.
            if (receivedPayload == null || receivedPayload.Count < 40 || (receivedPayload.Count - 40) % 30 != 0)
            {
                return false;
            }

            // 30 byte software version then 10 byte ASCII HW Version, then N * 30 byte extention data
            int extentions = (receivedPayload.Count - 40) / 30;
            var swVersion = ExtractString(receivedPayload, 0, 30);
            var hwVersion = ExtractString(receivedPayload, 30, 10);
            var extentionData = new string[extentions];
            for (var i = 0; i < extentionData.Length; i++)
            {
                extentionData[i] = ExtractString(receivedPayload, 40 + (30 * i), 30);
            }

            SoftwareVersion = swVersion;
            HardwareVersion = hwVersion;
            ExtentionData = extentionData;
            ReceiverType = GetReceiverType(extentionData);
            logger.InfoFormatted("Receiver type: {0} SWVer: {1} HWVer: {2}", ReceiverType, SoftwareVersion, HardwareVersion);

            return true;
        }

        private static string ExtractString(IEnumerable<byte> data, int startIndex, int length)
        {
            // Each byte is cast directly to a char and only NUL characters are trimmed from both
            // ends, so spaces and other padding remain.
            return new string(data.Skip(startIndex).Take(length).Select(c => (char)c).ToArray()).Trim('\0');
        }

        private static UbloxReceiverType GetReceiverType(string[] extentionData)
        {
            // Only the first extension starting with MOD is examined. M8N is tested before M8T,
            // and a string containing neither gives Unknown.
            var modules = extentionData.Where(n => n.StartsWith("MOD")).ToArray();

            if (!modules.Any())
            {
                return UbloxReceiverType.Unknown;
            }

            var data = modules.First();
            if (data.Contains("M8N"))
            {
                return UbloxReceiverType.M8N;
            }

            if (data.Contains("M8T"))
            {
                return UbloxReceiverType.M8T;
            }

            return UbloxReceiverType.Unknown;
        }
    }
}
