/*
 * Builds a CFG-NMEA configuration command by laying its arguments into a fixed 20-byte payload.
 * The payload goes to ConfigureUbloxCommand with the message id from
 * PollNmeaProtocolCommand.CfgNmea.
 */
using System.Collections.Generic;
using SELVEREN.Common;

namespace GARRINIX.Devices.Ublox
{
    public class ConfigureNmeaProtocolCommand : ConfigureUbloxCommand
    {
        public ConfigureNmeaProtocolCommand(byte filter, byte nmeaVersion, byte numSv, byte flags, uint gnssToFilter, byte svNumbering, byte mainTalkerId, byte gsvTalkerId, char[] bdsTalkerId) : base(PollNmeaProtocolCommand.CfgNmea, CreatePayload(filter, nmeaVersion, numSv, flags, gnssToFilter, svNumbering, mainTalkerId, gsvTalkerId, bdsTalkerId), "CFG-NMEA")
        {
        }

        private static byte[] CreatePayload(byte filter, byte nmeaVersion, byte numSv, byte flags, uint gnssToFilter, byte svNumbering, byte mainTalkerId, byte gsvTalkerId, char[] bdsTalkerId)
        {
            List<byte> payload = new List<byte>();
            payload.AddRange(new []
            {
                filter, //filter
                nmeaVersion, //nmeaVersion
                numSv,//numSv
                flags
            });
            // The 32-bit GNSS filter mask follows the four single bytes, written in big-endian
            // order as requested from the converter.
            payload.AddRange(EndianAwareBitConverter.GetBytes(gnssToFilter, Endianness.BigEndian));
            payload.Add(svNumbering);
            payload.Add(mainTalkerId);
            payload.Add(gsvTalkerId);
            // A constant 0x01 sits between the GSV talker id and the two BDS talker characters.
            payload.Add(0x01);

            // bdsTalkerId must hold at least two chars or the indexing throws; each char is cast
            // to a byte, and the six zero bytes after them bring the payload to 20 bytes.
            payload.Add((byte)bdsTalkerId[0]);
            payload.Add((byte)bdsTalkerId[1]);
            payload.Add(0x00);
            payload.Add(0x00);
            payload.Add(0x00);
            payload.Add(0x00);
            payload.Add(0x00);
            payload.Add(0x00);
            return payload.ToArray();
        }
    }
}
