/*
 * Shows one location item's caption, data and units, plus a drag handle. Subscribe binds the
 * holder to a view model, fills the three text views, and listens for that model's property
 * changes. OnPropertyChanged then rewrites only the text view whose property changed. The holder
 * follows at most one view model at a time, and Dispose detaches the handler.
 */
using System;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Resources.Views;

namespace Geode.Droid.Adapters.LocationInfo
{
    public class LocationInfoViewHolder : RecyclerView.ViewHolder
    {
        private readonly TextView _dataView;
        private readonly TextView _labelView;
        private readonly ImageView _dragHandle;
        private readonly TextView _unitsView;

        /// <summary>
        /// Adding or removing a handler here goes straight to the drag handle image's Touch event,
        /// so callers never see the image view itself.
        /// </summary>
        public event EventHandler<Android.Views.View.TouchEventArgs> DragHandleTouch
        {
            add => _dragHandle.Touch += value;
            remove => _dragHandle.Touch -= value;
        }

        private LocationItemViewModel _viewModel;

        public LocationInfoViewHolder(View view) : base(view)
        {
            _labelView = (TextView)view.FindViewById(Resource.Id.locationinfo_item_view_caption);
            _dataView = (TextView)view.FindViewById(Resource.Id.locationinfo_item_view_data);
            _unitsView = (TextView)view.FindViewById(Resource.Id.locationinfo_item_view_units);
            _dragHandle = (ImageView)view.FindViewById(Resource.Id.locationinfo_item_draghandle);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && _viewModel != null)
            {
                _viewModel.PropertyChanged -= OnPropertyChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Ignores senders that are not location item view models. Text is read from the currently
        /// bound model. Unlike in Subscribe, a null Data or Units is written as is, without the "-"
        /// or empty placeholder.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as LocationItemViewModel;
            if (item == null) return;

            switch (e.PropertyName)
            {
                case nameof(LocationItemViewModel.Caption):
                    _labelView.Text = _viewModel.Caption;
                    break;

                case nameof(LocationItemViewModel.Data):
                    _dataView.Text = _viewModel.Data;
                    break;

                case nameof(LocationItemViewModel.Units):
                    _unitsView.Text = _viewModel.Units;
                    break;
            }
        }

        /// <summary>
        /// Detaching from the previous model first stops a recycled holder from writing another
        /// item's updates into its views.
        /// </summary>
        public void Subscribe(LocationItemViewModel item)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnPropertyChanged;
            }
            _viewModel = item;
            _viewModel.PropertyChanged += OnPropertyChanged;
            _labelView.Text = _viewModel.Caption;
            // A missing data value shows "-" and missing units show nothing.
            _dataView.Text = _viewModel.Data ?? "-";
            _unitsView.Text = _viewModel.Units ?? string.Empty;
        }
    }
}
