namespace GARRINIX.Nmea
{
    /// <summary>
    /// NMEA talker id; the name upper-cased is the two-letter prefix of the sentence.
    /// </summary>
    public enum NmeaTalker
    {
        /// <summary>
        /// GPS.
        /// </summary>
        Gp = 0,
        GP = Gp,

        /// <summary>
        /// Multi-GNSS.
        /// </summary>
        Gn,

        /// <summary>
        /// GLONASS.
        /// </summary>
        Gl,

        /// <summary>
        /// Galileo.
        /// </summary>
        Ga,

        /// <summary>
        /// BeiDou.
        /// </summary>
        Gb,

        /// <summary>
        /// QZSS.
        /// </summary>
        QZ
    }
}
