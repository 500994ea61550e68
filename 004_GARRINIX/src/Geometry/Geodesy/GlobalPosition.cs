namespace GARRINIX.Geometry.Geodesy
{
    /// <summary>
    /// Coordinates on the ellipsoid with an elevation above it.
    /// </summary>
    public struct GlobalPosition
    {
        /// <summary>
        /// Creates a position from coordinates and an elevation in meters.
        /// </summary>
        public GlobalPosition(GlobalCoordinates coordinates, double elevation)
        {
            Coordinates = coordinates;
            Elevation = elevation;
        }

        /// <summary>
        /// Latitude and longitude.
        /// </summary>
        public GlobalCoordinates Coordinates { get; }

        /// <summary>
        /// Elevation above the ellipsoid in meters.
        /// </summary>
        public double Elevation { get; }
    }
}
