// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.Xml;

namespace SharpKml.Dom
{
    /// <summary>
    /// A KML Data element: one name/value pair of extended data.
    /// </summary>
    public class Data : Element
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value { get; set; }

        internal override void WriteTo(XmlWriter writer)
        {
            writer.WriteStartElement("Data", KmlNamespace);
            writer.WriteAttributeString("name", Name);
            writer.WriteElementString("value", KmlNamespace, Value ?? string.Empty);
            writer.WriteEndElement();
        }
    }
}
