namespace GARRINIX.Devices.Configurations
{
    using System;
    using System.Collections.Generic;

    public class PickListConfigurationParameter : ConfigurationParameter
    {
        protected IList<PickListItem> _availableItems;

        public PickListConfigurationParameter(ReceiverConfiguration parent, PickListItem selectedItem, IList<PickListItem> selectableItems) : base(parent, ConfigurationParameterType.PickList)
		{
			SelectedItem = selectedItem;

            // A null list becomes an empty one. SelectedItem is not checked against the list.
            _availableItems = selectableItems ?? new List<PickListItem>();
        }

        /// <summary>
        /// Leaves _availableItems null; derived classes must fill it or override AvailableItems.
        /// </summary>
        protected PickListConfigurationParameter(ReceiverConfiguration parent) : base(parent, ConfigurationParameterType.PickList)
        {            
        }        

        public PickListItem SelectedItem { get; set; }

        public virtual IList<PickListItem> AvailableItems
        {
            get { return _availableItems; }
        }

        public event EventHandler AvailableItemsChanged;

        public event EventHandler<PreviewSelectionArgs> PreCommitSelectionChanged;

        /// <summary>
        /// Raised by the editor when the user picks an item or undoes a pick, before the selection
        /// is committed. The warning is the one the last handler left in the arguments, or null.
        /// </summary>
        public void RaisePreCommitSelectionChanged(object newValue, object oldValue, bool isUndo, out PreviewSelectionArgs.UserWarningContents warning)
        {
            var args = new PreviewSelectionArgs(newValue, oldValue, isUndo);
            PreCommitSelectionChanged?.Invoke(this, args);
            warning = args.UserWarning;
        }

        /// <summary>
        /// Never raised here; whoever changes the items must call it.
        /// </summary>
        protected internal virtual void RaiseAvailableItemsChanged()
        {
            AvailableItemsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
