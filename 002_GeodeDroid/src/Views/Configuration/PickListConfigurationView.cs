#nullable enable
using System;
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters;
using Microsoft.Maui.ApplicationModel;

namespace Geode.Droid.Views.Configuration
{
    /// <summary>
    /// Specifies a view for selecting items.
    /// </summary>
    public sealed class PickListConfigurationView : Spinner, AdapterView.IOnItemSelectedListener
    {
        private readonly PickListConfigurationViewModel _viewModel;

        /// <summary>
        /// False means the next OnItemSelected call comes from code changing the selection and must
        /// not run a command. It starts false, so the first callback is skipped too.
        /// </summary>
        private bool _executeItemSelectedListener;


        /// <summary>
        /// Instantiates a new instance of this class with the specified parameters.
        /// </summary>
        /// <param name="context">
        /// A <see cref="Context"/> that is used to access the application's theme.
        /// </param>
        /// <param name="viewModel">
        /// The <see cref="PickListConfigurationViewModel"/> that is the source of data for this <see cref="View"/>.
        /// </param>
        public PickListConfigurationView(Context context, PickListConfigurationViewModel viewModel)
            : base(context)
        {
            _viewModel = viewModel;
            this.LayoutParameters = new LinearLayout.LayoutParams(WrapContent, WrapContent);
        }


        /// <inheritdoc/>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // The adapter is rebuilt on every attach because detaching clears it.
            this.UpdateAdapter();

            this.OnItemSelectedListener = this;

            _viewModel.PropertyChanged += this.OnViewModelPropertyChanged;
        }


        /// <inheritdoc/>
        protected override void OnDetachedFromWindow()
        {
            // Clearing the adapter and listener drops the references this spinner holds while it
            // is detached.
            this.Adapter = default;
            this.OnItemSelectedListener = default;

            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

            base.OnDetachedFromWindow();
        }


        /// <summary>
        /// Executes commands based upon the user's selection.
        /// </summary>
        /// <param name="parent">
        /// The parent.
        /// </param>
        /// <param name="view">
        /// The view that has been selected.
        /// </param>
        /// <param name="position">
        /// The position.
        /// </param>
        /// <param name="id">
        /// The identifier.
        /// </param>
        public void OnItemSelected(AdapterView? parent, View? view, int position, long id)
        {
            // Swallows exactly one callback after a programmatic SetSelection, then re-arms the
            // flag so that the next user choice runs.
            if (_executeItemSelectedListener == false)
            {
                _executeItemSelectedListener = true;
                return;
            }

            if (view is PickListConfigurationItemView itemView)
            {
                // Runs SelectCommand only for an item other than the current one, so selecting the
                // current item again does nothing.
                if (_viewModel.SelectedItem != itemView.ViewModel)
                {
                    itemView.ViewModel!.SelectCommand.Execute(default);
                }
            }
        }


        /// <inheritdoc/>
        public void OnNothingSelected(AdapterView? parent)
        {

        }


        /// <summary>
        /// Handles the event 
        /// <see cref="INotifyPropertyChanged.PropertyChanged"/> for the associated
        /// <see cref="ViewModel"/>.
        /// </summary>
        /// <param name="sender">
        /// Object that sent the event.
        /// </param>
        /// <param name="e">
        /// <see cref="PropertyChangedEventArgs"/> containing the event data.
        /// </param>
        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is PickListConfigurationViewModel vm)
            {
                switch (e.PropertyName)
                {
                    case nameof(PickListConfigurationViewModel.SelectedItem):
                        MainThread.BeginInvokeOnMainThread(this.UpdateSelection);
                        break;
                    case nameof(PickListConfigurationViewModel.AvailableItems):
                        MainThread.BeginInvokeOnMainThread(this.UpdateAdapter);
                        break;
                }
            }
        }


        /// <summary>
        /// Updates the items of the view.
        /// </summary>
        private void UpdateAdapter()
        {
            this.Adapter = new PickListConfigurationAdapter(this.Context!, _viewModel);
            // A new adapter resets the spinner position, so the selection is applied again from
            // the view model.
            this.UpdateSelection();
        }


        /// <summary>
        /// Updates the selected item.
        /// </summary>
        private void UpdateSelection()
        {
            if (_viewModel.SelectedItem != null)
            {
                var selectedItemIndex = _viewModel.AvailableItems.IndexOf(_viewModel.SelectedItem);
                // Setting the position the spinner already has is skipped, so the flag is not
                // cleared for a callback that would never come.
                if (selectedItemIndex != this.SelectedItemPosition)
                {
                    _executeItemSelectedListener = false;
                    this.SetSelection(selectedItemIndex);
                }
            }
            else
            {
                _executeItemSelectedListener = false;
                var availableItemsCount = _viewModel.AvailableItems.Count;
                // With no selected item, the position passed is one past the last item; for three
                // items it is 3.
                this.SetSelection(availableItemsCount);
            }
        }
    }
}
