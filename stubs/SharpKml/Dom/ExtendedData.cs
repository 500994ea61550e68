// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.Collections.Generic;
using System.Xml;

namespace SharpKml.Dom
{
    /// <summary>
    /// KML ExtendedData: untyped name/value pairs.
    /// </summary>
    public class ExtendedData : Element
    {
        private readonly List<Data> _data = new List<Data>();

        /// <summary>
        /// Adds a name/value pair, written after those added before it.
        /// </summary>
        /// <param name="data">The pair.</param>
        public void AddData(Data data)
        {
            _data.Add(data);
        }

        internal override void WriteTo(XmlWriter writer)
        {
            writer.WriteStartElement("ExtendedData", KmlNamespace);
            foreach (var data in _data)
            {
                data.WriteTo(writer);
            }

            writer.WriteEndElement();
        }
    }
}
