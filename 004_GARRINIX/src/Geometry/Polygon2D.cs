using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GARRINIX.Geometry
{
    public class Polygon2D : IGeometry
    {
        public Polygon2D(IList<Point2D> ring)
        {
            // A single ring becomes the outer ring of a one-ring polygon.
            Rings = new List<IList<Point2D>>(new[] { ring });
        }

        public Polygon2D(IList<IList<Point2D>> rings)
        {
            // The given list is stored as is, not copied.
            Rings = rings;
        }

        /// <summary>
        /// Gets the rings that constitue this polygon.
        /// </summary>
        public IList<IList<Point2D>> Rings { get; private set; }

        #region IGeometry Members

        /// <summary>
        /// Gets the type of this geometry.
        /// </summary>
        public GeometryType GeometryType {
            get { return GeometryType.Polygon2D; }
        }

        public virtual string ToWKt()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Converts this geometry to WKB.
        /// </summary>
        public virtual byte[] ToWkb()
        {
            return WkbFactory.GetWkbFromPolygon2D(this);
        }

        #endregion

        public bool Contains(Point2D point)
        {
            if (Rings == null || Rings.Count == 0)
            {
                return false;
            }

            // The quick and dirty way: ray casting against the outer ring
            var ring = Rings.First();
            var i = 0;
            var j = ring.Count - 1;
            var inside = false;
            var lineCheck = 0;

            for (; i < ring.Count; j = i++)
            {
                // Check for cross
                if (((ring[i].Y > point.Y) != (ring[j].Y > point.Y)))
                {
                    // X where the edge crosses the point's Y; the crossing test above keeps the
                    // divisor nonzero.
                    var crossingX = (ring[j].X - ring[i].X) * (point.Y - ring[i].Y) / (ring[j].Y - ring[i].Y) + ring[i].X;
                    // A crossing within this tolerance of the point counts as on the edge instead
                    // of toggling.
                    if (!(Math.Abs(crossingX - point.X) < 0.0000000005))
                    {
                        if (point.X < crossingX)
                        {
                            inside = !inside;
                        }
                    }
                    else
                    {
                        lineCheck++;
                    }
                }
            }
            // If not inside, but the point lies on an edge of the ring, we report it as inside...
            if (!inside && lineCheck > 0)
            {
                return true;
            }
            return inside;
        }
    }
}
