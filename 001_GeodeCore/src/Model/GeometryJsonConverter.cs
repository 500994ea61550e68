/*
 * Newtonsoft.Json converter that reads a JSON object into a SerializableGeometry whenever the
 * requested type is exactly IGeometry. Writing is turned off, so the default serializer produces
 * the JSON. ReadJson loads the whole object and reads Geometry.GeometryType. It then picks the
 * concrete class from a ClassType name found in the IGeometry assembly or, failing that, from the
 * geometry type. The remaining fields are copied onto a new SerializableGeometry that wraps that
 * geometry.
 */
using System;
using System.Reflection;
using GARRINIX.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Geode.Core.Model
{
    public class GeometryJsonConverter : JsonConverter
    {
        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            // Returning false makes Newtonsoft.Json use its default writing, so the serializer
            // never calls WriteJson.
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            // An exact type comparison: a property declared as a concrete class such as Point2D
            // does not use this converter.
            if (objectType == typeof (IGeometry))
                return true;

            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            object result = null;
            IGeometry geometry = null;
            Type type = null;

            // The whole object is loaded first because the geometry type and class name must be
            // known before choosing what to deserialize into.
            var jObject = JObject.Load(reader);
            
            //get the geometry object and load the geometry type
            var geometryJToken = jObject["Geometry"];
            if (geometryJToken == null)
                throw new JsonSerializationException("Failed loading Geometry data for deserialization.");

            var geomType = geometryJToken["GeometryType"];
            if (geomType == null)
                throw new JsonSerializationException("Failed loading GeometryType.");

            // Converted through the serializer, so an enum value written either as a name or as a
            // number is read.
            var geometryType = geomType.ToObject<GeometryType>(serializer);

            //get the type to deserialize to if possible
            var classType = jObject["ClassType"]?.ToString();

            if (!string.IsNullOrEmpty(classType))
            {
                var assembly = typeof (IGeometry).GetTypeInfo().Assembly;
                // Assembly.GetType returns null for a name that assembly does not contain, which
                // sends reading to the switch below.
                type = assembly.GetType(classType);
            }

            if (type != null) //attempt deserialization
            {
                // The cast throws InvalidCastException when the named class does not implement
                // IGeometry.
                geometry = (IGeometry) geometryJToken.ToObject(type, serializer);
            }
            else //default deserialization
            {
                switch (geometryType)
                {
                    case GeometryType.Line3D:
                        geometry = geometryJToken.ToObject<Line3D>(serializer);
                        break;
                    case GeometryType.Line2D:
                        geometry = geometryJToken.ToObject<Line2D>(serializer);
                        break;
                    case GeometryType.Point3D:
                        geometry = geometryJToken.ToObject<Point3D>(serializer);
                        break;
                    case GeometryType.Point2D:
                        geometry = geometryJToken.ToObject<Point2D>(serializer);
                        break;
                    case GeometryType.Polygon3D:
                        geometry = geometryJToken.ToObject<Polygon3D>(serializer);
                        break;
                    case GeometryType.Polygon2D:
                        geometry = geometryJToken.ToObject<Polygon2D>(serializer);
                        break;
                    default:
                        // Reached for any other GeometryType value when ClassType is missing or
                        // could not be found.
                        throw new JsonSerializationException("Could not determine object type for deserialization.");
                }
            }

            // ClassType records the type found by name, or null when the switch chose it. A
            // missing Number or GeoidalOffset stays null.
            result = new SerializableGeometry(geometry)
            {
                Name = jObject["Name"]?.ToString(),
                Number = jObject["Number"]?.ToObject<int?>(),
                Description = jObject["Description"]?.ToString(),
                ClassType = type,
                ToPointName = jObject["ToPointName"]?.ToString(),
                Geometry = geometry,
                TimeStamp = jObject["TimeStamp"]?.ToString(),
                GeoidalOffset = jObject["GeoidalOffset"]?.ToObject<double?>()
            };

            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The serializer never reaches this because CanWrite is false. Only a direct call
            // throws.
            throw new InvalidOperationException("Use default serialization.");
        }
    }
}
