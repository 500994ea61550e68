/*
 * Polls the NMEA protocol settings and copies each field of the reply into nullable properties.
 * Once the reply passes the 12-byte check, bytes 0 to 11 are all read. The two-character
 * BdsTalkerId is filled only when at least 14 bytes arrive. The version byte is kept raw in
 * NmeaVersionByte and is also mapped to a System.Version for the four codes handled.
 */
using System;
using System.Collections.Generic;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class PollNmeaProtocolCommand : ConfigureUbloxCommand
    {
        public const byte CfgNmea = 0x17;

        public PollNmeaProtocolCommand() : base(CfgNmea, new byte[0], "POLL-NMEA")
        {
            CommandAcknowledgementReplyType = UbloxResponse.CommandIdReplyAndStandardAcknowledgement;
        }

        public byte? Filter { get; private set; }
        public Version NmeaVersion { get; private set; }
        public byte? NmeaVersionByte { get; private set; }
        public byte? MaxNumSv { get; private set; }
        public byte? Flags { get; private set; }

        protected override bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            if (receivedPayload.Count < 12)
            {
                return false;
            }

            Filter = receivedPayload[0];
            NmeaVersionByte = receivedPayload[1];
            // The code's high digit becomes the major version and its low digit the minor, so 0x41
            // gives 4.1. Any other code leaves NmeaVersion as it was, which is null before any
            // successful reply.
            switch (receivedPayload[1])
            {

                case 0x41:
                    NmeaVersion = new Version(4, 1);
                    break;
                case 0x40:
                    NmeaVersion = new Version(4, 0);
                    break;
                case 0x23:
                    NmeaVersion = new Version(2, 3);
                    break;
                case 0x21:
                    NmeaVersion = new Version(2, 1);
                    break;
            }
            MaxNumSv = receivedPayload[2];
            Flags = receivedPayload[3];
            // The four bytes from offset 4 form the unsigned filter mask, converted by
            // EndianAwareBitConverter from an array copy of the list.
            GnssToFilter = EndianAwareBitConverter.ToUInt32(receivedPayload.ToArray(), 4);

            SvNumbering = receivedPayload[8];
            MainTalkerId = receivedPayload[9];
            GsvTalkerId = receivedPayload[10];
            Version = receivedPayload[11];
            if (receivedPayload.Count >= 14)
            {
                // Each byte is cast straight to a char, with no text decoding.
                BdsTalkerId = new[] { (char)receivedPayload[12], (char)receivedPayload[13] };
            }
            return true;
        }

        public byte? GsvTalkerId { get; private set; }

        public byte? MainTalkerId { get; private set; }

        public byte? SvNumbering { get; private set; }

        public uint? GnssToFilter { get; private set; }

        public byte? Version { get; private set; }

        public char[] BdsTalkerId { get; private set; }
    }
}
