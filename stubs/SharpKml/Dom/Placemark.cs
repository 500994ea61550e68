// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.Xml;

namespace SharpKml.Dom
{
    /// <summary>
    /// A KML Placemark: a named feature with a description, extended data and a geometry. Parts
    /// left null are not written.
    /// </summary>
    public class Placemark : Element
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public Description Description { get; set; }

        /// <summary>
        /// Gets or sets the extended data.
        /// </summary>
        public ExtendedData ExtendedData { get; set; }

        /// <summary>
        /// Gets or sets the geometry.
        /// </summary>
        public Geometry Geometry { get; set; }

        internal override void WriteTo(XmlWriter writer)
        {
            writer.WriteStartElement("Placemark", KmlNamespace);
            if (Name != null)
            {
                writer.WriteElementString("name", KmlNamespace, Name);
            }

            Description?.WriteTo(writer);
            ExtendedData?.WriteTo(writer);
            Geometry?.WriteTo(writer);
            writer.WriteEndElement();
        }
    }
}
