/*
 * Wraps a pick-list entry for data binding, exposing its text, selectability and a command that
 * selects it. Selection state is not stored here: selecting goes through the parent configuration
 * view model's ISelectableFromPickListItem.Select, and IsSelected reads back the parent's
 * SelectedItem. Because of that, bindings only refresh when NotifySelectedChanged is called. Two
 * wrappers are equal when their PickListItem values are equal.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GARRINIX.Devices.Configurations;
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    public class PickListItemViewModel
        : UIDispatcherViewModelBase,
          IEquatable<PickListItemViewModel>
    {
        private readonly PickListConfigurationViewModel _pickListConfigurationViewModel;
        private System.Windows.Input.ICommand _selectCommand;

        public PickListItemViewModel(
            PickListItem item,
            PickListConfigurationViewModel pickListConfigurationViewModel,
            bool isSelected)
        {
            PickListItem = item;
            // The parent must be stored before Select runs, because selection is routed through
            // it.
            _pickListConfigurationViewModel = pickListConfigurationViewModel;

            if (isSelected)
            {
                Select();
            }
        }

        public string Description => PickListItem.Description;

        public string DisplayValue => PickListItem.DisplayName;

        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        public bool IsSelectable => PickListItem.IsSelectable;

        public bool IsSelected
        {
            get
            {
                // Derived from the parent's state, so no change notification fires here;
                // NotifySelectedChanged raises it.
                return _pickListConfigurationViewModel.SelectedItem == this;
            }

            set
            {
                // Assigning false does nothing; an item is deselected only when another one is
                // selected through the parent.
                if (value)
                {
                    ((ISelectableFromPickListItem)_pickListConfigurationViewModel).Select(this);
                }
            }
        }

        public object Item => PickListItem.Item;

        public PickListItem PickListItem { get; }

        public System.Windows.Input.ICommand SelectCommand =>
            _selectCommand ?? (_selectCommand = new RelayCommand(Select));

        public bool Equals(PickListItemViewModel other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Equals(PickListItem, other.PickListItem);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact runtime type match, so a derived instance never equals a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((PickListItemViewModel)obj);
        }

        /// <summary>
        /// Hashes the same PickListItem that Equals compares, keeping hashing consistent with
        /// equality.
        /// </summary>
        public override int GetHashCode() => PickListItem.GetHashCode();

        public void NotifySelectedChanged()
        {
            RaisePropertyChanged(nameof(IsSelected));
        }

        private void Select()
        {
            IsSelected = true;
        }

        /// <summary>
        /// The static object.Equals returns true for two nulls and false for one null, then falls
        /// back to the Equals override.
        /// </summary>
        public static bool operator ==(PickListItemViewModel left, PickListItemViewModel right) => Equals(left, right);

        public static bool operator !=(PickListItemViewModel left, PickListItemViewModel right) => !Equals(left, right);
    }
}
