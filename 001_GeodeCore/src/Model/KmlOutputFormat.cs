namespace Geode.Core.Model
{
    /// <summary>
    /// How GeometryFileStoreKml writes: a plain KML file, or a KMZ (zipped KML).
    /// </summary>
    public enum KmlOutputFormat
    {
        Kml,
        Kmz
    }
}
