namespace GARRINIX.Geometry.Geodesy
{
    /// <summary>
    /// A reference ellipsoid of revolution, given by its semi-major axis and flattening.
    /// </summary>
    public class Ellipsoid
    {
        /// <summary>
        /// The WGS84 ellipsoid: a = 6378137 m, 1/f = 298.257223563.
        /// </summary>
        public static readonly Ellipsoid WGS84 = new Ellipsoid(6378137.0, 1.0 / 298.257223563);

        private Ellipsoid(double semiMajorAxis, double flattening)
        {
            SemiMajorAxis = semiMajorAxis;
            Flattening = flattening;
            SemiMinorAxis = (1.0 - flattening) * semiMajorAxis;
        }

        /// <summary>
        /// Equatorial radius a in meters.
        /// </summary>
        public double SemiMajorAxis { get; }

        /// <summary>
        /// Polar radius b = (1 - f) a in meters.
        /// </summary>
        public double SemiMinorAxis { get; }

        /// <summary>
        /// Flattening f = (a - b) / a.
        /// </summary>
        public double Flattening { get; }
    }
}
