// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.Collections.Generic;
using System.Xml;

namespace SharpKml.Dom
{
    /// <summary>
    /// A KML Document, holding child elements such as placemarks.
    /// </summary>
    public class Document : Element
    {
        private readonly List<Element> _children = new List<Element>();

        /// <summary>
        /// Adds a child element, written after those added before it.
        /// </summary>
        /// <param name="child">The child element.</param>
        public void AddChild(Element child)
        {
            _children.Add(child);
        }

        internal override void WriteTo(XmlWriter writer)
        {
            writer.WriteStartElement("Document", KmlNamespace);
            foreach (var child in _children)
            {
                child.WriteTo(writer);
            }

            writer.WriteEndElement();
        }
    }
}
