/*
 * 3D polyline whose Distance is computed once from the 2D haversine GetDistance between
 * consecutive points, so Z does not affect it; the constructor copies the points into an array.
 */
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Units;

namespace GARRINIX.Geometry
{
    public class Line3D : IGeometry
    {
        private GeoDistance? _distance;

        public Line3D(IEnumerable<Point3D> points)
        {
            Points = points.ToArray();
        }

        public GeometryType GeometryType => GeometryType.Line3D;

        public Point3D[] Points { get; }

        public virtual string ToWKt()
        {
            throw new System.NotImplementedException();
        }

        public virtual byte[] ToWkb()
        {
            return WkbFactory.GetWkbFromLine3D(new Polyline3D(Points));
        }

        public GeoDistance Distance
        {
            // Cached after the first read; replacing array elements afterwards does not update it.
            get { return _distance ?? (_distance = ComputeDistance()).Value; }
        }

        private GeoDistance ComputeDistance()
        {
            var distance = new GeoDistance(0);

            // Zero or one point yields 0.
            for (int i = 1; i < Points.Length; i++)
            {
                distance += GreatCircle.GetDistance(Points[i - 1], Points[i]);
            }

            return distance;
        }
    }
}
