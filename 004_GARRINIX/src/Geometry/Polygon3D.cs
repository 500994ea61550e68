/*
 * 3D polygon holding rings of points, with WKB output delegated to WkbFactory.
 */
using System.Collections.Generic;

namespace GARRINIX.Geometry
{
    public class Polygon3D : IGeometry
    {
        public Polygon3D(IList<IList<Point3D>> rings)
        {
            // The list is stored as given, not copied, so changes by the caller show through
            // Rings.
            this.Rings = rings;
        }

        public Polygon3D(IList<Point3D> ring)
        {
            // A single ring is wrapped as the only entry of a new list; the ring itself is not
            // copied.
            this.Rings = new List<IList<Point3D>>(new [] { ring });
        }

        public GeometryType GeometryType
        {
            get { return GeometryType.Polygon3D; }
        }

        /// <summary>
        /// Gets the rings that constitue this polygon.
        /// </summary>
        public IList<IList<Point3D>> Rings { get; set; }

        #region IGeometry Members

        public virtual string ToWKt()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Converts this geometry to WKB.
        /// </summary>
        public virtual byte[] ToWkb()
        {
            return WkbFactory.GetWkbFromPolygon3D(this);
        }

        #endregion
    }
}
