// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;
using System.Collections.Generic;

namespace SELVEREN.Common
{
    /// <summary>
    /// Extension methods for sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item of the sequence, in order.
        /// </summary>
        /// <typeparam name="T">Item type.</typeparam>
        /// <param name="source">The sequence.</param>
        /// <param name="action">The action to run on each item.</param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
