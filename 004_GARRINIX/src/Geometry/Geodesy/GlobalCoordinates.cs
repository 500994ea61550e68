namespace GARRINIX.Geometry.Geodesy
{
    /// <summary>
    /// Latitude and longitude of a point on the ellipsoid.
    /// </summary>
    public struct GlobalCoordinates
    {
        /// <summary>
        /// Creates coordinates from a latitude and a longitude.
        /// </summary>
        public GlobalCoordinates(Angle latitude, Angle longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Latitude, positive north.
        /// </summary>
        public Angle Latitude { get; }

        /// <summary>
        /// Longitude, positive east.
        /// </summary>
        public Angle Longitude { get; }
    }
}
