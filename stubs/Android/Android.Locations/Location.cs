// Part of the plain stand-in for Android, which can't be had here: a location fix, the values it is given.
using Android.OS;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Gets or sets the altitude in metres above the WGS84 ellipsoid.
        /// </summary>
        public double Altitude { get; set; }

        /// <summary>
        /// Gets or sets the horizontal accuracy in metres.
        /// </summary>
        public float Accuracy { get; set; }

        public float Bearing { get; set; }

        /// <summary>
        /// Gets or sets the speed in metres per second.
        /// </summary>
        public float Speed { get; set; }

        /// <summary>
        /// Gets or sets the UTC time of the fix in milliseconds since 1 January 1970.
        /// </summary>
        public long Time { get; set; }

        public Bundle Extras { get; set; }
    }
}
