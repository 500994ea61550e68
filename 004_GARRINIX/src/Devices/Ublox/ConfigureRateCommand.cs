/*
 * Builds a CFG-RATE command with a 6-byte payload: the update period in ms from
 * ReceiverUpdateRateExtensions, then two 16-bit values of 1, all requested in big-endian order.
 */
using System;
using System.Collections.Generic;
using SELVEREN.Common;

namespace GARRINIX.Devices.Ublox
{
    public class ConfigureRateCommand : ConfigureUbloxCommand
    {
        public const byte RateMessageId = 0x08;

        public ConfigureRateCommand(ReceiverUpdateRates rate) : base(RateMessageId, CreatePayload(rate), "CFG-RATE")
        {
        }

        private static byte[] CreatePayload(ReceiverUpdateRates rate)
        {
            List<byte> payload = new List<byte>();
            // The period is cast to 16 bits, so the rate's millisecond value has to fit in a
            // UInt16.
            payload.AddRange(EndianAwareBitConverter.GetBytes((UInt16)ReceiverUpdateRateExtensions.ToMilliseconds(rate), Endianness.BigEndian));
            payload.AddRange(EndianAwareBitConverter.GetBytes((UInt16)1, Endianness.BigEndian));
            payload.AddRange(EndianAwareBitConverter.GetBytes((UInt16)1, Endianness.BigEndian));
            return payload.ToArray();
        }
    }
}
