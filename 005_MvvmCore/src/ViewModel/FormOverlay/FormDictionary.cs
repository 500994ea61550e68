/*
 * Stores form items by key for a form overlay and looks them up, including inside items that
 * themselves enumerate child items. Entries live in one private Dictionary, and the collection
 * members forward to it. The string indexer's getter first tries the key directly, then falls back
 * to a recursive search through the values. Only that getter looks into nested items: ContainsKey,
 * TryGetValue, Remove and the setter see top-level keys alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mvvm.Core.ViewModel.FormOverlay {
    public class FormDictionary : IFormDictionary {
        private readonly Dictionary<string, FormItem> _items = new Dictionary<string, FormItem>();

        IEnumerator<KeyValuePair<string, FormItem>> IEnumerable<KeyValuePair<string, FormItem>>.GetEnumerator() {
            return _items.GetEnumerator();
        }
        void ICollection<KeyValuePair<string, FormItem>>.Add(KeyValuePair<string, FormItem> item) {
            _items.Add(item.Key, item.Value);
        }

        public void Clear() {
            _items.Clear();
        }

        bool ICollection<KeyValuePair<string, FormItem>>.Contains(KeyValuePair<string, FormItem> item) {
            return _items.ContainsKey(item.Key) && _items[item.Key].Equals(item.Value);
        }

        public void CopyTo(KeyValuePair<string, FormItem>[] array, int arrayIndex) {
            ((ICollection<KeyValuePair<string, FormItem>>)_items).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes by key alone; unlike Contains above, the value in the pair is not compared.
        /// </summary>
        bool ICollection<KeyValuePair<string, FormItem>>.Remove(KeyValuePair<string, FormItem> item) {
            return _items.Remove(item.Key);
        }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public bool ContainsKey(string key) {
            return _items.ContainsKey(key);
        }
        void IDictionary<string, FormItem>.Add(string key, FormItem value) {
            _items.Add(key, value);
        }

        public bool Remove(string key) {
            return _items.Remove(key);
        }

        public bool TryGetValue(string key, out FormItem value) {
            return _items.TryGetValue(key, out value);
        }

        /// <summary>
        /// Reading searches nested groups and throws KeyNotFoundException on a miss; writing adds
        /// or replaces a top-level entry only.
        /// </summary>
        public FormItem this[string key] {
            get { return FindKey(key); }
            set { _items[key] = value; }
        }
        public ICollection<string> Keys => _items.Keys;
        public ICollection<FormItem> Values => _items.Values;

        public IEnumerator GetEnumerator() {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Like every Add overload here, throws ArgumentException when the key already exists at
        /// the top level.
        /// </summary>
        public void Add(FormItem formItem) {
            _items.Add(formItem.Key, formItem);
        }

        /// <summary>
        /// LabelFormItem gives each label a fresh GUID key, so adding the same text twice never
        /// collides.
        /// </summary>
        public void Add(string label, bool isBold=false) {
            var item = new LabelFormItem(label) { IsBold = isBold };
            _items.Add(item.Key, item);
        }

        private FormItem FindKey(string key) {
            if (_items.ContainsKey(key))
                return _items[key];

            var found = FindKey(key, _items.Values);
            if (found == null)
                throw new KeyNotFoundException(string.Format("{0} was not found", key));
            return found;
        }

        /// <summary>
        /// Depth-first search in enumeration order, where each item's own key is checked before its
        /// children and the first match wins. Example: for a group keyed "g" holding "a", a lookup
        /// of "a" fails on "g" itself and then descends into it. Returns null when nothing matches.
        /// </summary>
        private static FormItem FindKey(string key, IEnumerable<FormItem> values) {
            foreach (var value in values) {
                if (value.Key.Equals(key))
                    return value;

                var asList = value as IEnumerable<FormItem>;
                if (asList != null) {
                    var possible = FindKey(key, asList);
                    if (possible != null)
                        return possible;
                }
            }

            return null;
        }
    }
}
