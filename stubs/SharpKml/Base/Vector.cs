// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
namespace SharpKml.Base
{
    /// <summary>
    /// A geographic position in degrees, with an optional altitude in metres.
    /// </summary>
    public class Vector
    {
        /// <summary>
        /// Creates a position without altitude.
        /// </summary>
        /// <param name="latitude">Latitude in degrees.</param>
        /// <param name="longitude">Longitude in degrees.</param>
        public Vector(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Creates a position with altitude.
        /// </summary>
        /// <param name="latitude">Latitude in degrees.</param>
        /// <param name="longitude">Longitude in degrees.</param>
        /// <param name="altitude">Altitude in metres.</param>
        public Vector(double latitude, double longitude, double altitude) : this(latitude, longitude)
        {
            Altitude = altitude;
        }

        /// <summary>
        /// Gets the latitude in degrees.
        /// </summary>
        public double Latitude { get; }

        /// <summary>
        /// Gets the longitude in degrees.
        /// </summary>
        public double Longitude { get; }

        /// <summary>
        /// Gets the altitude in metres, or null when there is none.
        /// </summary>
        public double? Altitude { get; }
    }
}
