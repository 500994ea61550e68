// Part of the stand-in for MvvmLight's Android data bindings (their package build needs Mono.Android): a binding,
// whatever the types of its ends.
namespace GalaSoft.MvvmLight.Helpers
{
    /// <summary>
    /// A binding between a source property and a target property.
    /// </summary>
    public abstract class Binding
    {
        /// <summary>
        /// Stops the binding: removes the handlers it added to the source and the target.
        /// </summary>
        public abstract void Detach();
    }
}
