using System.Collections.Generic;
using SELVEREN.Common;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// CFG-PRT for one port: port id, TX-ready pin setup, character mode, baud rate and the input
    /// and output protocol masks, all little-endian.
    /// </summary>
    public class SetPortConfigCommand : ConfigureUbloxCommand
    {
        /// <summary>
        /// 8 data bits, no parity, 1 stop bit.
        /// </summary>
        public const uint DefaultMode = 0x000008D0;

        /// <summary>
        /// A null mode sends 8N1; a zero mask sends the receiver's default protocols (UBX, NMEA and
        /// RTCM in, UBX and NMEA out).
        /// </summary>
        public SetPortConfigCommand(byte portId, ushort txReady, uint? mode, uint baudRate, InProtoMask inProtoMask, OutPortProtoMask outProtoMask)
            : base(PollPortConfigCommand.CfgPrtId, CreatePayload(portId, txReady, mode, baudRate, inProtoMask, outProtoMask), "CFG-PRT")
        {
        }

        private static byte[] CreatePayload(byte portId, ushort txReady, uint? mode, uint baudRate, InProtoMask inProtoMask, OutPortProtoMask outProtoMask)
        {
            if (inProtoMask == 0)
            {
                inProtoMask = InProtoMask.InUbx | InProtoMask.InNmea | InProtoMask.InRtcm;
            }

            if (outProtoMask == 0)
            {
                outProtoMask = OutPortProtoMask.OutUbx | OutPortProtoMask.OutNmea;
            }

            var payload = new List<byte> { portId, 0x00 };
            payload.AddRange(EndianAwareBitConverter.GetBytes(txReady, Endianness.LittleEndian));
            payload.AddRange(EndianAwareBitConverter.GetBytes(mode ?? DefaultMode, Endianness.LittleEndian));
            payload.AddRange(EndianAwareBitConverter.GetBytes(baudRate, Endianness.LittleEndian));
            payload.AddRange(EndianAwareBitConverter.GetBytes((ushort)inProtoMask, Endianness.LittleEndian));
            payload.AddRange(EndianAwareBitConverter.GetBytes((ushort)outProtoMask, Endianness.LittleEndian));
            // flags and reserved bytes
            payload.AddRange(new byte[] { 0x00, 0x00, 0x00, 0x00 });
            return payload.ToArray();
        }
    }
}
