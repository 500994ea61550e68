using GARRINIX.Units;
using Newtonsoft.Json;

namespace GARRINIX.Geometry
{
    /// <summary>
    /// A point with X as longitude and Y as latitude in degrees, and Z as altitude in meters.
    /// </summary>
    public class Point3D : Point2D
    {
        /// <summary>
        /// Creates a point at 0, 0, 0.
        /// </summary>
        public Point3D()
        {
        }

        /// <summary>
        /// Creates a point from its longitude (x), latitude (y) and altitude (z).
        /// </summary>
        public Point3D(double x, double y, double z)
            : base(x, y)
        {
            Z = z;
        }

        /// <summary>
        /// Altitude in meters.
        /// </summary>
        [JsonProperty]
        public double Z { get; set; }

        /// <summary>
        /// Gets the type of this geometry.
        /// </summary>
        [JsonProperty]
        public override GeometryType GeometryType
        {
            get { return GeometryType.Point3D; }
        }

        /// <summary>
        /// Distance to another point on the WGS84 ellipsoid (Vincenty), the altitude difference
        /// included.
        /// </summary>
        public GeoDistance DistanceTo(Point3D point)
        {
            return GreatCircle.GetDistance3D(this, point);
        }

        protected bool Equals(Point3D other)
        {
            return base.Equals(other) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Point3D)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (base.GetHashCode() * 397) ^ Z.GetHashCode();
            }
        }
    }
}
