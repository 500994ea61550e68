/*
 * Pick list whose options are the members of the enum type T, each shown under a display text from
 * GetDisplayValue. The map from display text to value is built once and cached. The option list is
 * rebuilt on every read through the SortItems, GetDescription and IsEligible hooks, but the cached
 * list object is kept while its items are unchanged. The conversion methods turn ints, strings,
 * display texts and enum names into values of T and back.
 */
namespace GARRINIX.Devices.Configurations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class EnumPickListConfigurationParameter<T> : PickListConfigurationParameter where T : struct
    {
        private IReadOnlyDictionary<string, T> _displayValues;

        protected abstract string GetDisplayValue(T type);

        /// <summary>
        /// AvailableItems and all its overridable hooks run inside this constructor, before any
        /// subclass constructor body. If no item wraps selectedItem, SelectedItem stays unset.
        /// </summary>
        protected EnumPickListConfigurationParameter(ReceiverConfiguration parent, T selectedItem) : base(parent)
        {
            foreach (var item in AvailableItems)
            {
                if (item.Item.Equals(selectedItem))
                {
                    SelectedItem = item;
                    return;
                }
            }
        }

        public override List<Tuple<string, string>> GetAdditionalDescriptions()
        {
            // Only options with a non-empty description are listed, as pairs of display name and
            // description.
            return AvailableItems.Where(item => !string.IsNullOrEmpty(item.Description))
                .Select(item => new Tuple<string, string>(item.DisplayName, item.Description)).ToList();
        }

        protected EnumPickListConfigurationParameter(ReceiverConfiguration parent) : base(parent)
        {            
        }
                
        public PickListItem GetItem(T enumValue)
        {
            return AvailableItems.FirstOrDefault(item => enumValue.Equals(item.Item));
        }

        public void Select(T enumValue)
        {
            SelectedItem = GetItem(enumValue);
        }

        protected IReadOnlyList<T> Types
        {
            // Enum.GetValues requires T to be an enum type, so a non-enum struct throws here.
            get { return Enum.GetValues(typeof(T)).Cast<T>().ToList(); }
        }

        public sealed override IList<PickListItem> AvailableItems
        {
            get
            {
                var result = new List<PickListItem>();

                var values = DisplayValues.ToList();

                SortItems(values);
                
                foreach (var kvp in values)
                {                    
                    var item = new PickListItem(kvp.Value, kvp.Key);
                    
                    item.Description = GetDescription(kvp.Value);
                                                                                
                    if (IsEligible(item, kvp.Value))
                    {
                        result.Add(item);
                    }
                }

                // PickListItem equality compares only the wrapped value, so an equal rebuild keeps
                // the old list instance and its old item objects. On the first read the cache is
                // null, the count test fails, and the new list is stored.
                if (result.Count != _availableItems?.Count || !result.All(x => _availableItems.Contains(x)))
                {
                    _availableItems = result;
                }

                return _availableItems;
            }
        }

        /// <summary>
        /// Sorts in place; the order left in the list becomes the option order.
        /// </summary>
        protected virtual void SortItems(List<KeyValuePair<string, T>> displayValues)
        {
        }

        protected virtual bool IsEligible(PickListItem value, T enumValue)
        {
            return true;
        }

        protected virtual string GetDescription(T value)
        {
            return null;
        } 

        public IReadOnlyDictionary<string, T> DisplayValues
        {
            get { return _displayValues ?? (_displayValues = CreateDisplayValues()); }
        }

        protected virtual IReadOnlyDictionary<string, T> CreateDisplayValues()
        {
            Dictionary<string, T> values = new Dictionary<string, T>();
            
            foreach (var type in Types)
            {
                var display = GetDisplayValue(type);

                // Dictionary.Add throws on a duplicate key, so every member needs a distinct
                // display text.
                values.Add(display, type);
            }

            return values;
        }

        /// <summary>
        /// An int is returned as is, a numeric string such as "12" gives 12, and an empty string
        /// gives null. Other strings go through GetValueFromString, and anything else goes through
        /// Convert.ToInt32, with failures giving null.
        /// </summary>
        public int? GetValueAsInt(object value)
        {
            if (value is int)
            {
                return (int) value;
            }

            if (value is string)
            {
                var str = (string) value;

                if (string.IsNullOrEmpty(str))
                {
                    return null;
                }
                else
                {
                    int intValue;

                    if (int.TryParse(str, out intValue))
                    {
                        return intValue;
                    }
                    else
                    {
                        // The string must be a display text or an enum name, otherwise null is
                        // returned.
                        var found = GetValueFromString(str);
                        return found == null ? (int?)null : Convert.ToInt32((T)found);
                    }
                }
            }

            // A null value passes both type checks untouched, and Convert.ToInt32 returns 0 for
            // it.
            try
            {
                return Convert.ToInt32(value);
            }
            catch (Exception)
            {
            }

            return null;
        }

        public string GetValueAsString(object value)
        {
            if (value is T)
            {
                var enumValue = (T) value;

                return ConvertToDisplay(enumValue);
            }

            if (value is int)
            {
                // Casting the boxed int straight to T succeeds only when T's underlying type is
                // int.
                T casted = (T) (object) (int) value;

                return ConvertToDisplay(casted);
            }
            
            // Strings pass through unchanged; any other type gives null.
            return value as string;
        }

        /// <summary>
        /// Linear search by value. A value with no display entry, such as an undefined number,
        /// falls back to T.ToString().
        /// </summary>
        public string ConvertToDisplay(T type)
        {
            foreach (KeyValuePair<string, T> kvp in DisplayValues)
            {
                if (type.Equals(kvp.Value))
                {
                    return kvp.Key;
                }
            }

            //display value was not found, so return the name of the value
            return type.ToString();
        }
                
        public object GetValueFromString(string value)
        {
            // Lookup order is exact display text first (case-sensitive under the dictionary's
            // default comparer), then an enum name ignoring case, then a plain integer.
            if (DisplayValues.ContainsKey(value))
            {
                return DisplayValues[value];
            }

            T result;
            if (Enum.TryParse(value, true, out result))
            {
                return result;
            }

            int intValue;

            if (int.TryParse(value, out intValue))
            {
                return (T) (object) intValue;
            }

            return null;
        }
        public object GetValueFromInt(int value)
        {
            // Any int is boxed as T, even one that names no member.
            return (T) (object) value;
        }
    }
}
