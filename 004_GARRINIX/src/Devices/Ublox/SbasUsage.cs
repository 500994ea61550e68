using System;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Usage bits of CFG-SBAS: what the SBAS signals are used for.
    /// </summary>
    [Flags]
    public enum SbasUsage : byte
    {
        /// <summary>
        /// SBAS satellites are used for ranging.
        /// </summary>
        Range = 0x01,

        /// <summary>
        /// SBAS differential corrections are applied.
        /// </summary>
        DiffCorr = 0x02,

        /// <summary>
        /// SBAS integrity information is used.
        /// </summary>
        Integrity = 0x04
    }
}
