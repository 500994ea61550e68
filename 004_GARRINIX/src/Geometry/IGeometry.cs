namespace GARRINIX.Geometry
{
    /// <summary>
    /// A geometry that knows its type and can be written as OGC well-known binary or text.
    /// </summary>
    public interface IGeometry
    {
        /// <summary>
        /// Gets the type of this geometry.
        /// </summary>
        GeometryType GeometryType { get; }

        /// <summary>
        /// Converts this geometry to OGC well-known binary (WKB).
        /// </summary>
        byte[] ToWkb();

        /// <summary>
        /// Converts this geometry to OGC well-known text (WKT).
        /// </summary>
        string ToWKt();
    }
}
