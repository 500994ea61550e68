/*
 * Builds a CFG-SBAS command from an enable flag, usage bits, a satellite limit and two scan-mode
 * fields, packed into an 8-byte payload.
 */
using System.Collections.Generic;
using SELVEREN.Common;

namespace GARRINIX.Devices.Ublox
{
    public class ConfigureSbasCommand : ConfigureUbloxCommand
    {
        public const byte CfgSbasId = 0x16;
        public ConfigureSbasCommand(bool enabled, SbasUsage usage, byte maxSbas, byte scanMode2, uint scanMode1) : base(CfgSbasId, GetPayload(enabled, usage, maxSbas, scanMode2, scanMode1), "CFG-SBAS")
        {
            
        }

        /// <summary>
        /// Public and static, so the payload can be built without creating a command. The order is
        /// enable as 1 or 0, usage cast to a byte, maxSbas, scanMode2, then scanMode1 as four
        /// big-endian bytes.
        /// </summary>
        public static byte[] GetPayload(bool enabled, SbasUsage usage, byte maxSbas, byte scanMode2, uint scanMode1)
        {
            List<byte> list = new List<byte>
            {
                (byte)(enabled ? 0x01 : 0x00),
                (byte) usage,
                maxSbas,
                scanMode2
            };
            list.AddRange(EndianAwareBitConverter.GetBytes(scanMode1, Endianness.BigEndian));
            return list.ToArray();
        }
    }
}
