/*
 * Detaches every binding in a sequence, in enumeration order; an empty sequence does nothing.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Helpers;

namespace Geode.Droid.Utilities
{
    public static class BindingExtensions
    {
        public static void DetachAll(this IEnumerable<Binding> bindings)
        {
            foreach (var binding in bindings)
            {
                binding.Detach();
            }
        }
    }
}
