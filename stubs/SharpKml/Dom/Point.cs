// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.Globalization;
using System.Xml;
using SharpKml.Base;

namespace SharpKml.Dom
{
    /// <summary>
    /// A KML Point, written as coordinates "longitude,latitude[,altitude]".
    /// </summary>
    public class Point : Geometry
    {
        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public Vector Coordinate { get; set; }

        internal override void WriteTo(XmlWriter writer)
        {
            writer.WriteStartElement("Point", KmlNamespace);
            var coordinates = Coordinate.Longitude.ToString(CultureInfo.InvariantCulture) + "," +
                              Coordinate.Latitude.ToString(CultureInfo.InvariantCulture);
            if (Coordinate.Altitude.HasValue)
            {
                coordinates += "," + Coordinate.Altitude.Value.ToString(CultureInfo.InvariantCulture);
            }

            writer.WriteElementString("coordinates", KmlNamespace, coordinates);
            writer.WriteEndElement();
        }
    }
}
