/*
 * Wraps one pick-list option with its display name and optional description. Two items are equal
 * when they have the same runtime type and equal wrapped values; names and descriptions are
 * ignored. The hash code follows the wrapped value, with 0 for null, so items behave consistently
 * in Contains checks and as keys.
 */
namespace GARRINIX.Devices.Configurations
{
    using System;

    public class PickListItem
    {
        private readonly string _displayName;
        private readonly object _item;

        public PickListItem(object item, string displayName)
        {
            _item = item;
            _displayName = displayName;
            // Only subclasses can make an item unselectable.
            IsSelectable = true;
        }

        public string DisplayName
        {
            get { return _displayName; }
        }

        public object Item
        {
            get { return _item; }
        }

        public string Description { get; set; }

        public bool IsSelectable { get; protected set; }

        protected bool Equals(PickListItem other)
        {
            return object.Equals(_item, other._item);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }

            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((PickListItem)obj);
        }

        public override int GetHashCode()
        {
            return _item == null ? 0 : _item.GetHashCode();
        }
    }
}
