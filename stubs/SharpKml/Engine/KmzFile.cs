// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using System.IO;
using System.IO.Compression;

namespace SharpKml.Engine
{
    /// <summary>
    /// A KMZ file: a zip archive holding the KML file as doc.kml.
    /// </summary>
    public class KmzFile
    {
        private readonly KmlFile _kml;

        private KmzFile(KmlFile kml)
        {
            _kml = kml;
        }

        /// <summary>
        /// Creates a KMZ file holding the given KML file.
        /// </summary>
        /// <param name="kml">The KML file.</param>
        /// <returns>The KMZ file.</returns>
        public static KmzFile Create(KmlFile kml)
        {
            return new KmzFile(kml);
        }

        /// <summary>
        /// Writes the zip archive to the stream. The stream is left open.
        /// </summary>
        /// <param name="stream">Where the archive goes.</param>
        public void Save(Stream stream)
        {
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                var entry = archive.CreateEntry("doc.kml");
                using (var entryStream = entry.Open())
                {
                    _kml.Save(entryStream);
                }
            }
        }
    }
}
