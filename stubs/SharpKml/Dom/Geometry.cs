// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
namespace SharpKml.Dom
{
    /// <summary>
    /// Base of the KML geometries a placemark can hold.
    /// </summary>
    public abstract class Geometry : Element
    {
    }
}
