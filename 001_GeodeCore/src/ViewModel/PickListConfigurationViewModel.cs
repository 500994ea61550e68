/*
 * Presents a pick-list configuration parameter as a list of PickListItemViewModel entries, with a
 * committed Original and a SelectedItem the user changes. Items call back through
 * ISelectableFromPickListItem.Select; that path and Undo set flags so the SelectedItem setter asks
 * the parameter for a pre-commit check, which may return a warning shown to the user. The list is
 * rebuilt when the parameter raises AvailableItemsChanged, and Cleanup unsubscribes from that
 * event. CommitChanges pushes the selection into the parameter and reports it to analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geode.Core.Properties;
using Geode.Core.Services;
using GARRINIX.Devices.Configurations;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class PickListConfigurationViewModel : ConfigurationParameterViewModel, ISelectableFromPickListItem
    {
        #region Variables

        private readonly PickListConfigurationParameter _pickListParameter;
        private List<PickListItemViewModel> _availableItems;
        private PickListItemViewModel _original;
        private PickListItemViewModel _selectedItem;
        /// <summary>
        /// Each flag is set only around one SelectedItem assignment, to tell the setter why the
        /// selection is changing.
        /// </summary>
        private bool _selectingFromItem;
        private bool _selectingFromUndo;
        private bool _updating;

        #endregion

        #region Constructors

        public PickListConfigurationViewModel(PickListConfigurationParameter parameter,
            ReceiverConfigurationViewModel parent, IAnalytics analytics) : base(parameter, parent)
        {
            _pickListParameter = parameter;
            Analytics = analytics;
            _availableItems = new List<PickListItemViewModel>();
            _pickListParameter.AvailableItemsChanged += WhenAvailableItemsChange;
            Update();
        }

        #endregion

        #region Properties

        protected IAnalytics Analytics { get; }

        public IList<PickListItemViewModel> AvailableItems => _availableItems;

        /// <summary>
        /// Compares references, so two nulls count as unchanged.
        /// </summary>
        public override bool HasChanges => Original != SelectedItem;

        public override bool IsValid => true;

        public PickListItemViewModel Original
        {
            get { return _original; }
            private set
            {
                if (Set(ref _original, value, false, nameof(Original)))
                    RaisePropertyChanged("HasChanges");
            }
        }

        public PickListItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            private set
            {
                // Kept so the previously selected item can also be told its selected state
                // changed.
                var oldValue = _selectedItem;
                if (Set(ref _selectedItem, value, false, nameof(SelectedItem)))
                {
                    PreviewSelectionArgs.UserWarningContents warning = null;
                    // No pre-commit check runs during Update, or from Refresh, where neither flag
                    // is set.
                    if (!_updating)
                    {
                        if (_selectingFromItem || _selectingFromUndo)
                            _pickListParameter.RaisePreCommitSelectionChanged(_selectedItem?.Item, Original?.Item,
                                _selectingFromUndo, out warning);
                    }
                    // Both items and the parent are notified before any warning is sent.
                    oldValue?.NotifySelectedChanged();
                    _selectedItem?.NotifySelectedChanged();
                    Parent.NotifyHasChangesChanged();
                    RaisePropertyChanged("HasChanges");
                    if (warning != null)
                        SendUserWarning(warning.Message, warning.Caption);

                }
            }
        }

        #endregion

        #region Methods

        public override void Cleanup()
        {
            base.Cleanup();
            _pickListParameter.AvailableItemsChanged -= WhenAvailableItemsChange;
        }

        public override void CommitChanges()
        {
            // A null selection is neither tracked nor written to the parameter, but it still
            // becomes Original.
            if (SelectedItem != null && Original != SelectedItem)
                Analytics?.TrackEvent(Parent.Configuration.GetType().Name + ' ' + DisplayName,
                    new Dictionary<string, string> { { "Option", SelectedItem.DisplayValue } });
            Original = SelectedItem;
            if (Original != null)
                _pickListParameter.SelectedItem = Original.PickListItem;
        }

        public override void Refresh()
        {
            // Items are matched with Equals against the parameter's selection; if the parameter
            // has no selection, any item currently marked selected clears both SelectedItem and
            // Original.
            foreach (var item in AvailableItems)
            {
                if (Equals(item.PickListItem, _pickListParameter.SelectedItem))
                {
                    Original = item;
                    SelectedItem = item;
                }
                else if (_pickListParameter.SelectedItem == null && item.IsSelected)
                {
                    SelectedItem = null;
                    Original = null;
                }
            }
        }

        void ISelectableFromPickListItem.Select(PickListItemViewModel item)
        {
            // With this flag set, the setter runs the pre-commit check with false as its undo
            // argument.
            _selectingFromItem = true;
            SelectedItem = item;
            _selectingFromItem = false;
        }

        private void SendUserWarning(string message, string caption)
        {
            Mvvm.Core.Notification.UserNotification.SendWarning(message, caption, new[]
            {
                UserNotificationAction.NoOp(Resources.OK)
            });
        }

        public override void Undo()
        {
            // With this flag set, the setter runs the pre-commit check with true as its undo
            // argument.
            _selectingFromUndo = true;
            SelectedItem = Original;
            _selectingFromUndo = false;
        }

        private void Update()
        {
            // While _updating is set, SelectedItem changes made during the rebuild skip the
            // pre-commit check.
            _updating = true;
            // The same count, with every parameter item found among the current view models, means
            // the list is unchanged and only Original is resynchronised; for example, parameter
            // items A and B against view models for B and A skip the rebuild.
            if (_pickListParameter.AvailableItems.Count == _availableItems.Count && _pickListParameter.AvailableItems.All(x => _availableItems.Any(y => y.PickListItem.Equals(x))))
            {
                Original = SelectedItem;
            }
            else
            {
                _availableItems.Clear();
                foreach (var item in _pickListParameter.AvailableItems)
                    _availableItems.Add(new PickListItemViewModel(item, this,
                        Equals(_pickListParameter.SelectedItem, item)));
                Original = SelectedItem;
                // A fresh List instance gives AvailableItems a new reference before its change is
                // raised.
                _availableItems = new List<PickListItemViewModel>(_availableItems);
            }
            RaisePropertyChanged("AvailableItems");
            _updating = false;
        }

        private void WhenAvailableItemsChange(object sender, EventArgs e)
        {
            Update();
        }

        #endregion
    }
}
