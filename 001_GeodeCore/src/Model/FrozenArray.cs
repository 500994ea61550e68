using System.Collections;
using System.Collections.Generic;

namespace Geode.Core.Model
{
    /// <summary>
    /// A read-only list over an array, which its owner no longer changes once given here.
    /// </summary>
    public class FrozenArray<T> : IReadOnlyList<T>
    {
        private readonly T[] _items;

        public FrozenArray(T[] items)
        {
            _items = items;
        }

        public int Count => _items.Length;

        public T this[int index] => _items[index];

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
