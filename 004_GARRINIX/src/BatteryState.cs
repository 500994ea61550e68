namespace GARRINIX
{
    /// <summary>
    /// Battery status flag of the PJSI battery sentence; the values are the flag's codes.
    /// </summary>
    public enum BatteryState
    {
        /// <summary>
        /// 0: normal operation, running on the battery.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 1: charging.
        /// </summary>
        OnCharge = 1,

        /// <summary>
        /// 2: not charging.
        /// </summary>
        Fault = 2,

        /// <summary>
        /// 4: reserved, no known state.
        /// </summary>
        Unknown = 4
    }
}
