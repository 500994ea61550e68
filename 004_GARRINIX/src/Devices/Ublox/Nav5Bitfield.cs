using System;

namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Mask bits of CFG-NAV5: each set bit makes the receiver apply the fields it covers. Aliases
    /// are the names used for the fields a bit covers.
    /// </summary>
    [Flags]
    public enum Nav5Bitfield : ushort
    {
        /// <summary>
        /// Dynamic platform model.
        /// </summary>
        DynModel = 0x0001,

        /// <summary>
        /// Minimum elevation.
        /// </summary>
        MinEl = 0x0002,
        MinimumElevation = MinEl,

        /// <summary>
        /// Position fixing mode, fixed altitude and its variance.
        /// </summary>
        PosFixMode = 0x0004,
        FixMode = PosFixMode,
        FixedAltitude = PosFixMode,

        /// <summary>
        /// Dead reckoning limit.
        /// </summary>
        DrLim = 0x0008,

        /// <summary>
        /// Position DOP and accuracy masks.
        /// </summary>
        PosMask = 0x0010,
        HorizontalAccuracy = PosMask,

        /// <summary>
        /// Time DOP and accuracy masks.
        /// </summary>
        TimeMask = 0x0020,
        TimeAccuracy = TimeMask,

        /// <summary>
        /// Static hold threshold and static hold maximum distance.
        /// </summary>
        StaticHoldMask = 0x0040,

        /// <summary>
        /// DGNSS timeout.
        /// </summary>
        DgpsMask = 0x0080,
        DgpsTimeout = DgpsMask,

        /// <summary>
        /// C/N0 threshold and the number of satellites that must reach it.
        /// </summary>
        CnoThreshold = 0x0100,
        CnoThresholdNumberOfSatellitesMask = CnoThreshold,

        /// <summary>
        /// UTC standard.
        /// </summary>
        Utc = 0x0400,
        UtcStandard = Utc
    }
}
