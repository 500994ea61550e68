/*
 * Plain 2D point list used as WKB input; unlike Line2D it keeps no length.
 */
using System.Collections.Generic;

namespace GARRINIX.Geometry
{
    public class Polyline2D: IGeometry
    {
        public Polyline2D(IEnumerable<Point2D> points)
        {
            Points = new List<Point2D>(points);
        }

        /// <summary>
        /// Reports Line2D, the same type Line2D reports, so the two are not told apart by
        /// GeometryType.
        /// </summary>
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
            return WkbFactory.GetWkbFromLine2D(this);
        }
    }
}
