namespace GARRINIX.Geometry
{
    /// <summary>
    /// The kinds of geometry. The names after Polygon3D are the ones Geode.Core uses for the same
    /// kinds and share their values: a point without elevation is a Point, one with elevation a
    /// Waypoint, a line a Track or GeodesicTrace, a polygon a GeodesicPolygon.
    /// </summary>
    public enum GeometryType
    {
        /// <summary>
        /// A point with longitude (X) and latitude (Y).
        /// </summary>
        Point2D = 0,
        /// <summary>
        /// A point with longitude (X), latitude (Y) and altitude (Z).
        /// </summary>
        Point3D = 1,
        /// <summary>
        /// A line through points without elevation.
        /// </summary>
        Line2D = 2,
        /// <summary>
        /// A line through points with elevation.
        /// </summary>
        Line3D = 3,
        /// <summary>
        /// A polygon of rings of points without elevation.
        /// </summary>
        Polygon2D = 4,
        /// <summary>
        /// A polygon of rings of points with elevation.
        /// </summary>
        Polygon3D = 5,
        /// <summary>
        /// Same as <see cref="Point2D"/>.
        /// </summary>
        Point = Point2D,
        /// <summary>
        /// Same as <see cref="Point3D"/>.
        /// </summary>
        Waypoint = Point3D,
        /// <summary>
        /// Same as <see cref="Line2D"/>.
        /// </summary>
        Track = Line2D,
        /// <summary>
        /// Same as <see cref="Line3D"/>.
        /// </summary>
        GeodesicTrace = Line3D,
        /// <summary>
        /// Same as <see cref="Polygon2D"/>.
        /// </summary>
        GeodesicPolygon = Polygon2D,
        /// <summary>
        /// Same as <see cref="Polygon3D"/>.
        /// </summary>
        GeodesicPolygon3D = Polygon3D
    }
}
