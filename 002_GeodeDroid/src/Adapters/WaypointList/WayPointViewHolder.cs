/*
 * Displays one waypoint: its name, timestamp and position, plus a live distance, a direction arrow
 * and a selected state. Assigning ViewModel fills the static texts. Subscribe, called when the row
 * is attached, marks the geometry visible, refreshes the live fields, and starts listening for
 * changes. Unsubscribe undoes this. Bearing and distance changes are posted to the main thread
 * before the views are touched.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Geode.Droid.Resources.Views;
using Geode.Droid.ViewModels;

namespace Geode.Droid.Adapters.WaypointList
{
    public class WayPointViewHolder : RecyclerView.ViewHolder
    {
        private readonly ImageView _directionImage;
        private readonly TextView _distanceView;
        private readonly TextView _geoPointView;
        private readonly TextView _nameView;
        private readonly TextView _timeView;
        private SelectableWaypointViewModel _viewModel;

        public bool IsVisible;

        public View View;

        public WayPointViewHolder(View view) : base(view)
        {
            View = view;

            _nameView = view.FindViewById<TextView>( Resource.Id.textview_name );
            _timeView = view.FindViewById<TextView>( Resource.Id.textview_time );
            _geoPointView = view.FindViewById<TextView>( Resource.Id.textview_geopoint );
            _distanceView = view.FindViewById<TextView>( Resource.Id.textview_distance );
            _directionImage = view.FindViewById<ImageView>( Resource.Id.imageview_direction );
        }

        /// <summary>
        /// The getter reports false when no model is bound. Setting requires a bound ViewModel.
        /// </summary>
        public bool IsChecked
        {
            get => ViewModel?.IsSelected ?? false;
            set => ViewModel.IsSelected = value;
        }

        public SelectableWaypointViewModel ViewModel
        {
            get => _viewModel;
            set {
                // Assigning the same instance again skips rewriting the texts.
                if (_viewModel == value)
                    return;

                _viewModel = value;
                InitalizeView( );
            }
        }

        /// <summary>
        /// Dispose detaches the handlers and clears the visibility flag whether or not disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Unsubscribe( );
            base.Dispose( disposing );
        }


        private void InitalizeView()
        {
            _nameView.Text = ViewModel.GeometryViewModel.Name;
            _timeView.Text = ViewModel.GeometryViewModel.TimeStamp.ToString( CultureInfo.CurrentCulture );
            _geoPointView.Text = ViewModel.GeometryViewModel.Position;
        }


        /// <summary>
        /// Property names are matched as string literals. Updates are queued to the main thread
        /// because views may only be changed there.
        /// </summary>
        private void OnGeometryViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Bearing":
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(UpdateBearing);
                    break;

                case "DistanceAway":
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(UpdateDistance);
                    break;
            }
        }


        /// <summary>
        /// Returns without doing anything when no model is bound. Update runs before the handlers
        /// are attached, so the row starts out current.
        /// </summary>
        public void Subscribe()
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.GeometryViewModel.IsVisible = true;

            Update( );

            ViewModel.GeometryViewModel.PropertyChanged += OnGeometryViewModelPropertyChanged;
            // The handler refreshes the selected state on any property change of the waypoint
            // model, not just IsSelected.
            ViewModel.PropertyChanged += ViewModelOnIsSelectedChanged;
        }


        public void Unsubscribe()
        {
            if (ViewModel == null)
            {
                return;
            }

            // Visibility is cleared before the handlers are removed.
            ViewModel.GeometryViewModel.IsVisible = false;

            ViewModel.GeometryViewModel.PropertyChanged -= OnGeometryViewModelPropertyChanged;
            ViewModel.PropertyChanged -= ViewModelOnIsSelectedChanged;
        }

        public void Update()
        {
            UpdateDistance( );
            UpdateBearing( );
            UpdateIsSelected( );
        }


        private void UpdateBearing()
        {
            // Keeps the rotation within one turn. For example, 370 becomes 10. A negative bearing
            // stays negative, since -30 % 360 is -30 in C#.
            _directionImage.Rotation = ViewModel.GeometryViewModel.BearingValue % 360f;
        }


        private void UpdateDistance()
        {
            _distanceView.Text = ViewModel.GeometryViewModel.DistanceAway;
        }


        private void UpdateIsSelected()
        {
            // The selected state is shown through the row view's activated state.
            View.Activated = ViewModel.IsSelected;
        }

        void ViewModelOnIsSelectedChanged(object sender, EventArgs e)
        {
            UpdateIsSelected( );
        }
    }
}
