// Part of the stand-in for MvvmLight's Android data bindings (their package build needs Mono.Android): how a
// binding's values flow.
namespace GalaSoft.MvvmLight.Helpers
{
    public enum BindingMode
    {
        /// <summary>
        /// The same as <see cref="OneWay"/>.
        /// </summary>
        Default,

        /// <summary>
        /// The target gets the source's value once, when the binding is set.
        /// </summary>
        OneTime,

        /// <summary>
        /// The target gets the source's value when the binding is set and whenever the source raises its change.
        /// </summary>
        OneWay,

        /// <summary>
        /// As <see cref="OneWay"/>, and the source gets the target's value whenever the target raises its change.
        /// </summary>
        TwoWay
    }
}
