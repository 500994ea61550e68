// Replacement for the SharpKml package, which no registry serves here. Only what
// Geode.Core GeometryFileStoreKml calls; it writes plain KML 2.2.
using SharpKml.Dom;

namespace SharpKml.Base
{
    /// <summary>
    /// Registry of element types.
    /// </summary>
    public static class KmlFactory
    {
        /// <summary>
        /// Allows TExtension as a child of TElement. Every child added here is written as given,
        /// so there is nothing to record.
        /// </summary>
        /// <typeparam name="TElement">The parent element type.</typeparam>
        /// <typeparam name="TExtension">The child element type.</typeparam>
        public static void RegisterExtension<TElement, TExtension>()
            where TElement : Element
            where TExtension : Element
        {
        }
    }
}
