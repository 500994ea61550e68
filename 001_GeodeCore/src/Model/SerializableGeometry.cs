/*
 * Holds a geometry with optional metadata such as name, number, timestamp and geoidal offset; the
 * attribute makes Json.NET read and write it through GeometryJsonConverter instead of default
 * property serialization.
 */
using System;
using GARRINIX.Geometry;
using Newtonsoft.Json;

namespace Geode.Core.Model
{
    [JsonConverter(typeof(GeometryJsonConverter))]
    public class SerializableGeometry
    {
        public SerializableGeometry(IGeometry geometry)
        {
            Geometry = geometry;
        }

        public Type ClassType { get; set; }

        public string Description { get; set; }

        public double? GeoidalOffset { get; set; }

        public IGeometry Geometry { get; set; }

        public string Name { get; set; }

        public int? Number { get; set; }

        public string TimeStamp { get; set; }

        public string ToPointName { get; set; }
    }
}
