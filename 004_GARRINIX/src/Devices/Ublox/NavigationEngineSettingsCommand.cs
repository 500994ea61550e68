/*
 * Builds the 36-byte CFG-NAV5 payload from optional navigation settings. Each nullable property
 * caches its value, writes it little-endian at a fixed payload offset, then sets or clears its
 * flag in Mask, the 16-bit field in bytes 0–1 that marks which settings are present. Setters
 * return early when the value is unchanged, so assigning null to a property that was never set
 * leaves its bytes and flag at zero. Each setter commits its field with UpdatePayload before
 * touching Mask, because Mask reads the payload and writes it back itself.
 */
using System;
using SELVEREN.Common;
using GARRINIX.Devices.Commands;

namespace GARRINIX.Devices.Ublox
{
    public class NavigationEngineSettingsCommand : ConfigureUbloxCommand
    {
        /// <summary>
        /// Nullable caches of the values last assigned through the properties. The getters return
        /// these caches rather than decoding the payload, and null means the property was never set
        /// or was last set to null.
        /// </summary>
        private UbloxPlatform? _dynModel;
        private PositionFixingMode? _fixMode;
        private sbyte? _minElevation;
        private byte? _staticHoldThreshold;
        private ushort? _staticHoldDistance;

        private int? _fixedAltitude;
        private uint? _fixedAltitudeVariation;
        private ushort? _pDop;
        private ushort? _tDop;
        private ushort? _pAcc;
        private ushort? _tAcc;
        private byte? _dgpsTimeout;
        private byte? _cnoThresholdNumberSatellites;

        private byte? _cnoFixThreshold;
        private UbloxUtcStandard? _utcStandard;

        public Nav5Bitfield Mask
        {
            // Reads bytes 0 and 1 as a little-endian ushort, so bytes 0x05, 0x00 give 5, with bits
            // 0 and 2 set.
            get { return (Nav5Bitfield)EndianAwareBitConverter.ToUInt16(GetPayload(), 0, Endianness.LittleEndian); }
            set
            {
                // Only the two mask bytes are replaced, and the rest of the payload is written
                // back as it was read.
                byte[] bytes = EndianAwareBitConverter.GetBytes((ushort)value, Endianness.LittleEndian);
                byte[] payload = GetPayload();
                payload[0] = bytes[0];
                payload[1] = bytes[1];
                UpdatePayload(payload);
            }
        }

        public UbloxUtcStandard? UtcStandard
        {
            get { return _utcStandard; }
            set
            {
                if (value == _utcStandard)
                    return;

                _utcStandard = value;

                byte[] payload = GetPayload();
                // The value is widened to a short and only its first byte, the low-order one in
                // little-endian order, is copied to offset 30. A value of 3 yields bytes 3, 0, so
                // only 3 is written, and null writes 0.
                Array.Copy(EndianAwareBitConverter.GetBytes((short) (value ?? 0), Endianness.LittleEndian), 0, payload, 30, 1);
                UpdatePayload(payload);

                // Mask runs after UpdatePayload, so its getter sees a payload that already holds
                // the new byte and its setter writes that payload back with only the flag changed.
                // Reversing the two steps would let the mask write work from a payload without the
                // new value.
                Mask = value.HasValue ? Mask | Nav5Bitfield.UtcStandard : Mask & ~Nav5Bitfield.UtcStandard;
            }
        }

        public byte? CnoThreshold
        {
            get { return _cnoFixThreshold; }
            set
            {
                if (value == _cnoFixThreshold)
                    return;

                _cnoFixThreshold = value;

                var payload = GetPayload();
                // This writes offset 25 and toggles the same bit as CnoThresholdNumberSatellites,
                // so it shares that bit with that property. Clearing either one to null clears
                // the bit for both.
                Array.Copy(EndianAwareBitConverter.GetBytes((short)(value ?? 0), Endianness.LittleEndian), 0, payload, 25, 1);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.CnoThresholdNumberOfSatellitesMask : Mask & ~Nav5Bitfield.CnoThresholdNumberOfSatellitesMask;
            }
        }

        public byte? CnoThresholdNumberSatellites
        {
            get { return _cnoThresholdNumberSatellites; }
            set
            {
                if (value == _cnoThresholdNumberSatellites)
                    return;

                _cnoThresholdNumberSatellites = value;

                var payload = GetPayload();
                // Uses the same one-byte pattern as UtcStandard, this time at offset 24. Null
                // writes 0.
                Array.Copy(EndianAwareBitConverter.GetBytes((short)(value ?? 0), Endianness.LittleEndian), 0, payload, 24, 1);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.CnoThresholdNumberOfSatellitesMask : Mask & ~Nav5Bitfield.CnoThresholdNumberOfSatellitesMask;
            }
        }

        public byte? DgpsTimeout
        {
            get { return _dgpsTimeout; }
            set
            {
                if (value == _dgpsTimeout)
                    return;

                _dgpsTimeout = value;

                var payload = GetPayload();
                // Writes one byte at offset 23. Null writes 0 and clears the DgpsTimeout flag.
                Array.Copy(EndianAwareBitConverter.GetBytes((short)(value ?? 0), Endianness.LittleEndian), 0, payload, 23, 1);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.DgpsTimeout : Mask & ~Nav5Bitfield.DgpsTimeout;
            }
        }

        public ushort? TAcc
        {
            get { return _tAcc; }
            set
            {
                if (value == _tAcc)
                    return;

                _tAcc = value;

                byte[] payload = GetPayload();
                // Writes two little-endian bytes at offsets 20–21, so 1000 (0x03E8) is stored as
                // 0xE8, 0x03.
                Array.Copy(EndianAwareBitConverter.GetBytes(value ?? 0, Endianness.LittleEndian), 0, payload, 20, 2);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.TimeAccuracy : Mask & ~Nav5Bitfield.TimeAccuracy;
            }
        }

        public ushort? PAcc
        {
            get { return _pAcc; }
            set
            {
                if (value == _pAcc)
                    return;

                _pAcc = value;

                byte[] payload = GetPayload();
                // Writes two little-endian bytes at offsets 18–19. Null writes zeros.
                Array.Copy(EndianAwareBitConverter.GetBytes(value ?? 0, Endianness.LittleEndian), 0, payload, 18, 2);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.HorizontalAccuracy : Mask & ~Nav5Bitfield.HorizontalAccuracy;
            }
        }

        public ushort? TDop
        {
            get { return _tDop; }
            set
            {
                if (value == _tDop)
                    return;

                _tDop = value;

                byte[] payload = GetPayload();
                // Writes two little-endian bytes at offsets 16–17. Null writes zeros.
                Array.Copy(EndianAwareBitConverter.GetBytes(value ?? 0, Endianness.LittleEndian), 0, payload, 16, 2);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.TimeAccuracy : Mask & ~Nav5Bitfield.TimeAccuracy;
            }
        }

        public ushort? PDop
        {
            get { return _pDop; }
            set
            {
                if (value == _pDop)
                    return;

                _pDop = value;

                byte[] payload = GetPayload();
                // Writes two little-endian bytes at offsets 14–15, the lowest of the four two-byte
                // fields that end at offset 21.
                Array.Copy(EndianAwareBitConverter.GetBytes(value ?? 0, Endianness.LittleEndian), 0, payload, 14, 2);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.HorizontalAccuracy : Mask & ~Nav5Bitfield.HorizontalAccuracy;
            }
        }

        public uint? FixedAltitudeVariation
        {
            get { return _fixedAltitudeVariation; }
            set
            {
                if (value == _fixedAltitudeVariation)
                    return;

                _fixedAltitudeVariation = value;

                byte[] payload = GetPayload();
                // Writes four unsigned little-endian bytes at offsets 8–11, so 10000 (0x2710)
                // becomes 0x10, 0x27, 0x00, 0x00.
                Array.Copy(EndianAwareBitConverter.GetBytes((uint) (value ?? 0), Endianness.LittleEndian), 0, payload, 8, 4);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.FixedAltitude : Mask & ~Nav5Bitfield.FixedAltitude;
            }
        }

        public int? FixedAltitude
        {
            get { return _fixedAltitude; }
            set
            {
                if (value == _fixedAltitude)
                    return;

                _fixedAltitude = value;

                byte[] payload = GetPayload();
                // Writes four signed bytes at offsets 4–7 in two's complement, so -1 becomes 0xFF,
                // 0xFF, 0xFF, 0xFF. FixedAltitudeVariation toggles the same FixedAltitude flag, so
                // supplying either value sets it.
                Array.Copy(EndianAwareBitConverter.GetBytes(value ?? 0, Endianness.LittleEndian), 0, payload, 4, 4);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.FixedAltitude : Mask & ~Nav5Bitfield.FixedAltitude;
            }
        }

        /// <summary>
        /// Get or set the dynamic platform model.
        /// </summary>
        public UbloxPlatform? DynModel
        {
            get { return _dynModel; }
            set
            {
                if (value == _dynModel)
                    return;

                _dynModel = value;

                byte[] payload = GetPayload();
                // Byte 2 holds the enum's numeric value cast to a byte, and null stores 0.
                payload[2] = value.HasValue ? (byte)value.Value : (byte)0;
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.DynModel : Mask & ~Nav5Bitfield.DynModel;
            }
        }

        /// <summary>
        /// Get or set the position fix mode.
        /// </summary>
        public PositionFixingMode? FixMode
        {
            get { return _fixMode; }
            set
            {
                if (_fixMode == value)
                    return;

                _fixMode = value;

                var payload = GetPayload();
                // Byte 3 follows the same rule as DynModel: it holds the enum's numeric value, and
                // null stores 0.
                payload[3] = value.HasValue ? (byte)value.Value : (byte)0;
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.FixMode : Mask & ~Nav5Bitfield.FixMode;
            }
        }

        /// <summary>
        /// Get or set the minimum elevation threshold.
        /// </summary>
        public sbyte? MinElevation
        {
            get { return _minElevation; }
            set
            {
                if (_minElevation == value)
                    return;

                _minElevation = value;

                var payload = GetPayload();
                // The sbyte is stored as its two's-complement bit pattern, so -5 becomes 251
                // (0xFB), and null stores 0.
                payload[12] = value.HasValue ? (byte)value : (byte)0;
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.MinimumElevation : Mask & ~Nav5Bitfield.MinimumElevation;
            }
        }

        /// <summary>
        /// Get or set the static hold threshold.
        /// </summary>
        public byte? StaticHoldThreshold
        {
            get { return _staticHoldThreshold; }
            set
            {
                if (_staticHoldThreshold == value)
                    return;

                _staticHoldThreshold = value;

                byte[] payload = GetPayload();
                // Writes one byte at offset 22. StaticHoldDistance toggles the same StaticHoldMask
                // flag.
                payload[22] = (byte) (value ?? 0);
                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.StaticHoldMask : Mask & ~Nav5Bitfield.StaticHoldMask;
            }
        }

        public ushort? StaticHoldDistance
        {
            get { return _staticHoldDistance; }
            set
            {
                if (_staticHoldDistance == value)
                    return;

                _staticHoldDistance = value;

                byte[] payload = GetPayload();
                if (value.HasValue)
                {
                    // Splits the value low byte first into offsets 28 and 29, so 300 (0x012C) is
                    // stored as 0x2C, 0x01.
                    var bytes = EndianAwareBitConverter.GetBytes(value.Value, Endianness.LittleEndian);

                    payload[28] = bytes[0];
                    payload[29] = bytes[1];
                }

                UpdatePayload(payload);

                Mask = value.HasValue ? Mask | Nav5Bitfield.StaticHoldMask : Mask & ~Nav5Bitfield.StaticHoldMask;
            }
        }

        /// <summary>
        /// Simple constructor for command
        /// </summary>
        public NavigationEngineSettingsCommand(UbloxPlatform? dynModel = null, PositionFixingMode? fixMode = null,
            sbyte? minElevation = null, byte? staticHoldThreshold = null, ushort? staticHoldDistance = null)
            : base(PollNavigationEngineSettingsCommand.CfgNav5, new byte[36], "CFG-NAV5")
        {
            CommandAcknowledgementReplyType = UbloxResponse.StandardAcknowledgement;

            // The fields start null and the base gets a fresh zeroed payload, so each null
            // argument hits the unchanged-value early return. Its bytes and flag stay at zero, and
            // only the settings actually supplied are written.
            DynModel = dynModel;
            FixMode = fixMode;
            MinElevation = minElevation;
            // Distance is assigned before threshold, and both set the same StaticHoldMask flag.
            // Supplying only one of them still leaves the flag set, because the other's null
            // assignment returns early.
            StaticHoldDistance = staticHoldDistance;
            StaticHoldThreshold = staticHoldThreshold;
        }

        /// <summary>
        /// This full form covers every field the class writes, and its body assigns them in
        /// increasing payload-offset order, from byte 2 up to byte 30. The staticHoldMaxDistance
        /// argument feeds StaticHoldDistance.
        /// </summary>
        public NavigationEngineSettingsCommand(UbloxPlatform? dynModel = null, PositionFixingMode? fixMode = null, int? fixedAltitude = null, 
            uint? fixedAltitudeVariation = null, sbyte? minElevation = null, ushort? pDop = null, ushort? tDop = null, ushort? pAcc = null, 
            ushort? tAcc = null, byte? staticHoldThreshold = null, byte? dgpsTimeout = null,  byte? cnoThresholdNumberSatellites = null,
            byte? cnoThreshold = null, ushort? staticHoldMaxDistance = null, UbloxUtcStandard? utcStandard=null)
            :base(PollNavigationEngineSettingsCommand.CfgNav5, new byte[36], "CFG-NAV5")
        {
            // The same early-return rule applies here: omitted arguments leave their bytes zero
            // and their mask flags clear.
            CommandAcknowledgementReplyType = UbloxResponse.StandardAcknowledgement;

            DynModel = dynModel;
            FixMode = fixMode;
            FixedAltitude = fixedAltitude;
            FixedAltitudeVariation = fixedAltitudeVariation;
            MinElevation = minElevation;
            PDop = pDop;
            TDop = tDop;
            PAcc = pAcc;
            TAcc = tAcc;
            StaticHoldThreshold = staticHoldThreshold;
            DgpsTimeout = dgpsTimeout;
            CnoThresholdNumberSatellites = cnoThresholdNumberSatellites;
            CnoThreshold = cnoThreshold;
            StaticHoldDistance = staticHoldMaxDistance;
            UtcStandard = utcStandard;
        }
    }
}
