namespace GARRINIX.Positioning
{
    /// <summary>
    /// Fix quality reported in the GGA sentence; the value equals the GGA quality number.
    /// Aliases are other names callers use for the same number.
    /// </summary>
    public enum FixQuality
    {
        /// <summary>
        /// No fix or invalid fix (0).
        /// </summary>
        Invalid = 0,
        NoFix = Invalid,
        KnownInvalid = Invalid,

        /// <summary>
        /// Autonomous GPS fix (1).
        /// </summary>
        GPS = 1,
        AutonomousGps = GPS,

        /// <summary>
        /// Differential GPS fix (2).
        /// </summary>
        DGPS = 2,
        DifferentialGps = DGPS,
        Differential = DGPS,

        /// <summary>
        /// PPS (precise positioning service) fix (3).
        /// </summary>
        PPS = 3,
        Pps = PPS,
        Precise = PPS,

        /// <summary>
        /// RTK fixed integer solution (4).
        /// </summary>
        RTK = 4,
        RtkFixed = RTK,

        /// <summary>
        /// RTK float solution (5).
        /// </summary>
        RTKFloat = 5,
        RtkFloat = RTKFloat,

        /// <summary>
        /// Estimated (dead reckoning) fix (6).
        /// </summary>
        DeadReckoning = 6,
        Estimated = DeadReckoning,

        /// <summary>
        /// Manual input mode (7).
        /// </summary>
        Manual = 7,

        /// <summary>
        /// Simulation mode (8).
        /// </summary>
        Simulation = 8,
        Simulator = Simulation,

        /// <summary>
        /// WAAS/SBAS fix (9).
        /// </summary>
        WAAS = 9,
        SbasWaas = WAAS,

        /// <summary>
        /// No GGA quality number; a key of its own in the error settings of the app.
        /// </summary>
        DataCannotBeTransmitted = 10
    }
}
