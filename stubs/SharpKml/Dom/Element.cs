// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.Xml;

namespace SharpKml.Dom
{
    /// <summary>
    /// Base of every KML element; each writes itself as KML 2.2 XML.
    /// </summary>
    public abstract class Element
    {
        /// <summary>
        /// The KML 2.2 XML namespace.
        /// </summary>
        internal const string KmlNamespace = "http://www.opengis.net/kml/2.2";

        /// <summary>
        /// Writes the element and its children.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        internal abstract void WriteTo(XmlWriter writer);
    }
}
