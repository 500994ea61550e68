namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    ///     Generic monitor message for retrieving GNSS information from a ublox receiver
    /// </summary>
    public class MonGnssCommand : UbloxCommand
    {
        /// <summary>
        /// Poll of MON-GNSS, sent with an empty payload.
        /// </summary>
        public MonGnssCommand() : base("MON-GNSS", 0x0A, 40, 0, new byte[0])
        {
        }
    }
}
