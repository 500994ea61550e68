// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.IO;
using System.Text;
using System.Xml;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    /// <summary>
    /// A KML file: a root element written inside the kml element of KML 2.2.
    /// </summary>
    public class KmlFile
    {
        private readonly Element _root;

        private KmlFile(Element root)
        {
            _root = root;
        }

        /// <summary>
        /// Creates a file with the given root element.
        /// </summary>
        /// <param name="root">The root element, such as a Document.</param>
        /// <param name="duplicates">Whether duplicate ids are allowed; elements here carry no ids.</param>
        /// <returns>The file.</returns>
        public static KmlFile Create(Element root, bool duplicates)
        {
            return new KmlFile(root);
        }

        /// <summary>
        /// Writes the file as UTF-8 XML to the stream. The stream is left open.
        /// </summary>
        /// <param name="stream">Where the file goes.</param>
        public void Save(Stream stream)
        {
            var settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                Indent = true,
                CloseOutput = false
            };

            using (var writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("kml", Element.KmlNamespace);
                _root.WriteTo(writer);
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }
    }
}
