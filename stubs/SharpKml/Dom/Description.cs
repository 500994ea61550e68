// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.Xml;

namespace SharpKml.Dom
{
    /// <summary>
    /// A KML description text.
    /// </summary>
    public class Description : Element
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text { get; set; }

        internal override void WriteTo(XmlWriter writer)
        {
            writer.WriteElementString("description", KmlNamespace, Text ?? string.Empty);
        }
    }
}
