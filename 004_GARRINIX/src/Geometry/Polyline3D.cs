/*
 * 3D point list whose Length is recomputed on every read from Point3D.DistanceTo between
 * consecutive points, with WKB output passed to WkbFactory.
 */
using System.Collections.Generic;
using GARRINIX.Units;

namespace GARRINIX.Geometry
{
    public class Polyline3D: IGeometry
    {
        public Polyline3D(IEnumerable<Point3D> points)
        {
            // A null sequence gives an empty list, so Points is never null after construction.
            Points = points != null
                              ? new List<Point3D>(points)
                              : new List<Point3D>();
        }

        /// <summary>
        /// Reported as Line3D, like the Line3D class.
        /// </summary>
        public virtual GeometryType GeometryType {
            get { return GeometryType.Line3D; }
        }

        public IList<Point3D> Points
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the length of this line.
        /// </summary>
        public GeoDistance Length
        {
            get
            {
                var length = 0.0;

                if (Points.Count > 1)
                {
                    // Walks pairs from the last point back to the first; with fewer than two
                    // points the length stays 0.
                    for (var i = Points.Count - 1; i > 0; i--)
                    {
                        length += Points[i].DistanceTo(Points[i - 1]).Meters;
                    }
                }

                return new GeoDistance(length);
            }
        }

        public virtual string ToWKt()
        {
            throw new System.NotImplementedException();
        }

        public virtual byte[] ToWkb()
        {
            return WkbFactory.GetWkbFromLine3D(this);
        }
    }
}
