/*
 * Polls the navigation engine settings and decodes only the fields whose flag is set in the 16-bit
 * mask at the start of the reply. The mask is converted with EndianAwareBitConverter, and then
 * each named Nav5Bitfield value is tested against it. Flags that are set but have no mapped field
 * are accepted and ignored. Properties whose flag is clear keep whatever value they held before.
 * DynModel, FixMode and MinElevation have public setters, so other code may also assign them.
 */
using System;
using System.Collections.Generic;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class PollNavigationEngineSettingsCommand : ConfigureUbloxCommand
    {
        public const byte CfgNav5 = 36;

        public UbloxPlatform? DynModel { get; set; }
        public PositionFixingMode? FixMode { get; set; }
        public sbyte? MinElevation { get; set; }

        public PollNavigationEngineSettingsCommand() : base(CfgNav5, new byte[0], "POLL-NAV5")
        {
            CommandAcknowledgementReplyType = UbloxResponse.CommandIdReplyAndStandardAcknowledgement;
        }

        protected override bool OnPayloadReceived(List<byte> receivedPayload, ILogger logger)
        {
            // Replies under 36 bytes are rejected before any property changes, which also keeps
            // the reads at offsets up to 29 in range.
            if (receivedPayload.Count < 36)
            {
                return false;
            }

            var mask = (Nav5Bitfield)EndianAwareBitConverter.ToUInt16(receivedPayload.ToArray(), 0);
            foreach (Nav5Bitfield value in Enum.GetValues(typeof(Nav5Bitfield)))
            {
                // HasFlag is true only when every bit of the enum member is present in the mask.
                if (!mask.HasFlag(value)) continue;

                switch (value)
                {
                    case Nav5Bitfield.DrLim:
                        break;
                    case Nav5Bitfield.PosMask:
                        break;
                    case Nav5Bitfield.TimeMask:
                        break;
                    case Nav5Bitfield.DgpsMask:
                        break;
                    case Nav5Bitfield.CnoThreshold:
                        break;
                    case Nav5Bitfield.Utc:
                        break;
                    case Nav5Bitfield.DynModel:
                        DynModel = (UbloxPlatform)receivedPayload[2];
                        break;
                    case Nav5Bitfield.MinEl:
                        // The byte holds a signed value, so values above 127 are reinterpreted
                        // as negative elevations.
                        MinElevation = unchecked((sbyte)receivedPayload[12]);
                        break;
                    case Nav5Bitfield.PosFixMode:
                        FixMode = (PositionFixingMode)receivedPayload[3];
                        break;
                    case Nav5Bitfield.StaticHoldMask:
                        // The static-hold flag fills two properties: a single byte at offset 22,
                        // and a 16-bit distance converted from offsets 28 and 29.
                        StaticHoldThreshold = receivedPayload[22];
                        StaticHoldDistance = EndianAwareBitConverter.ToUInt16(receivedPayload.ToArray(), 28);
                        break;
                    // Any Nav5Bitfield member without a case here throws, so adding an enum member
                    // needs a matching case.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return true;
        }

        public ushort? StaticHoldDistance { get; private set; }
        public byte? StaticHoldThreshold { get; private set; }
    }
}
