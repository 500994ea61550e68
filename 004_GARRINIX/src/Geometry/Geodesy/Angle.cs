namespace GARRINIX.Geometry.Geodesy
{
    /// <summary>
    /// An angle, kept in degrees.
    /// </summary>
    public struct Angle
    {
        private readonly double _degrees;

        /// <summary>
        /// Creates an angle from degrees.
        /// </summary>
        public Angle(double degrees)
        {
            _degrees = degrees;
        }

        /// <summary>
        /// The angle in degrees.
        /// </summary>
        public double Degrees
        {
            get { return _degrees; }
        }

        /// <summary>
        /// The angle in radians.
        /// </summary>
        public double Radians
        {
            get { return _degrees.ToRadians(); }
        }
    }
}
