/*
 * Polyline geometry with a lazily cached great-circle length: Distance sums haversine legs once on
 * first read and keeps the result in _distance. WKB output goes through a Polyline2D copy of the
 * points.
 */
using System.Collections.Generic;
using GARRINIX.Geometry;
using GARRINIX.Units;

namespace GARRINIX.Geometry
{
    public class Line2D: IGeometry
    {
        private GeoDistance? _distance;

        public Line2D(IEnumerable<Point2D> points)
        {
            Points = new List<Point2D>(points);
        }

        public virtual GeometryType GeometryType {
            get { return GeometryType.Line2D; }
        }

        public IList<Point2D> Points
        {
            get; 
            private set;
        }

        public virtual string ToWKt()
        {
            throw new System.NotImplementedException();
        }

        public virtual byte[] ToWkb()
        {
            return WkbFactory.GetWkbFromLine2D(new Polyline2D(Points));
        }

        public GeoDistance Distance
        {
            // The cached value is not recomputed if Points is later changed through the IList.
            get { return _distance ?? (_distance = ComputeDistance()).Value; }
        }

        private GeoDistance ComputeDistance()
        {
            var distance = new GeoDistance(0);

            // Fewer than two points skip the loop and give zero.
            for (int i = 1; i < Points.Count; i++)
            {
                distance += GreatCircle.GetDistance(Points[i - 1], Points[i]);
            }
            return distance;
        }
    }
}
