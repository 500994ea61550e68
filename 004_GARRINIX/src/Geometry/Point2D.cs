using Newtonsoft.Json;

namespace GARRINIX.Geometry
{
    /// <summary>
    /// A point with X as longitude and Y as latitude, both in degrees. The members are marked
    /// for JSON so that derived types serialized opt-in, such as GnssPosition, keep them.
    /// </summary>
    public class Point2D : IGeometry
    {
        /// <summary>
        /// Creates a point at 0, 0.
        /// </summary>
        public Point2D()
        {
        }

        /// <summary>
        /// Creates a point from its longitude (x) and latitude (y).
        /// </summary>
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Longitude in degrees.
        /// </summary>
        [JsonProperty]
        public double X { get; set; }

        /// <summary>
        /// Latitude in degrees.
        /// </summary>
        [JsonProperty]
        public double Y { get; set; }

        #region IGeometry Members

        /// <summary>
        /// Gets the type of this geometry.
        /// </summary>
        [JsonProperty]
        public virtual GeometryType GeometryType
        {
            get { return GeometryType.Point2D; }
        }

        public virtual string ToWKt()
        {
            throw new System.NotImplementedException();
        }

        public virtual byte[] ToWkb()
        {
            throw new System.NotImplementedException();
        }

        #endregion

        protected bool Equals(Point2D other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y);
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
            // Requires an exact type match, as CartesianLine does.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Point2D)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (X.GetHashCode() * 397) ^ Y.GetHashCode();
            }
        }
    }
}
