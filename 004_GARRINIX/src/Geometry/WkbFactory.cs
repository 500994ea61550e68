using System.Collections.Generic;
using System.IO;

namespace GARRINIX.Geometry
{
    /// <summary>
    /// Writes geometries as OGC well-known binary (WKB): little-endian (byte order marker 1), with
    /// the ISO type codes LineString 2, Polygon 3 and their Z variants 1002 and 1003.
    /// </summary>
    public static class WkbFactory
    {
        #region Constants

        private const byte LittleEndian = 1;
        private const uint WkbLineString = 2;
        private const uint WkbPolygon = 3;
        private const uint WkbLineStringZ = 1002;
        private const uint WkbPolygonZ = 1003;

        #endregion

        /// <summary>
        /// Writes a line without elevation as a WKB LineString.
        /// </summary>
        public static byte[] GetWkbFromLine2D(Polyline2D line)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                WriteHeader(writer, WkbLineString);
                WritePoints(writer, line.Points);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes a line with elevation as a WKB LineString Z.
        /// </summary>
        public static byte[] GetWkbFromLine3D(Polyline3D line)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                WriteHeader(writer, WkbLineStringZ);
                WritePoints(writer, line.Points);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes a polygon without elevation as a WKB Polygon.
        /// </summary>
        public static byte[] GetWkbFromPolygon2D(Polygon2D polygon)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                WriteHeader(writer, WkbPolygon);
                writer.Write((uint)polygon.Rings.Count);
                foreach (var ring in polygon.Rings)
                {
                    WritePoints(writer, ring);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes a polygon with elevation as a WKB Polygon Z.
        /// </summary>
        public static byte[] GetWkbFromPolygon3D(Polygon3D polygon)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                WriteHeader(writer, WkbPolygonZ);
                writer.Write((uint)polygon.Rings.Count);
                foreach (var ring in polygon.Rings)
                {
                    WritePoints(writer, ring);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// BinaryWriter always writes little-endian, which the byte order marker states.
        /// </summary>
        private static void WriteHeader(BinaryWriter writer, uint geometryType)
        {
            writer.Write(LittleEndian);
            writer.Write(geometryType);
        }

        private static void WritePoints(BinaryWriter writer, IList<Point2D> points)
        {
            writer.Write((uint)points.Count);
            foreach (var point in points)
            {
                writer.Write(point.X);
                writer.Write(point.Y);
            }
        }

        private static void WritePoints(BinaryWriter writer, IList<Point3D> points)
        {
            writer.Write((uint)points.Count);
            foreach (var point in points)
            {
                writer.Write(point.X);
                writer.Write(point.Y);
                writer.Write(point.Z);
            }
        }
    }
}
