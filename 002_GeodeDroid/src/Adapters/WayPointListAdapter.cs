/*
 * Shows selectable waypoints and reports row clicks to a listener. The adapter assigns each holder
 * its view model on bind. Holders subscribe to model changes only while attached to the window and
 * unsubscribe on detach, so off-screen rows stop listening. UpdateItems replaces the whole list
 * and refreshes all rows.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Geode.Droid.Adapters.WaypointList;
using Geode.Droid.Fragments;
using Geode.Droid.Resources.Views;
using Geode.Droid.ViewModels;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Geode.Droid.Adapters
{
    public class WayPointListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Replaced wholesale by UpdateItems, which keeps a reference to the caller's list rather
        /// than a copy.
        /// </summary>
        public List<SelectableWaypointViewModel> _items;

        readonly IWayPointListListener _listener;

        public WayPointListAdapter(IWayPointListListener listener)
        {
            _items = new List<SelectableWaypointViewModel>( );
            _listener = listener;
        }


        public override int ItemCount => _items.Count;


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is WayPointViewHolder waypointView)
            {
                waypointView.ViewModel = _items[position];

                // A reused holder keeps its click listener, so the check stops extra handlers from
                // piling up on rebind. The handler reads the holder's ViewModel when clicked, so
                // it reports the item currently bound.
                if (!waypointView.View.HasOnClickListeners)
                {
                    waypointView.View.Click += ( s, e ) => {
                        _listener.OnWaypointSelection( waypointView.ViewModel );
                    };
                }
            }
        }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View waypointView = LayoutInflater.From( parent.Context ).Inflate( Resource.Layout.waypoint_view, parent, false );
            return new WayPointViewHolder( waypointView );
        }

        /// <summary>
        /// Attachment starts the holder's subscriptions and marks its waypoint visible. Detachment
        /// reverses both.
        /// </summary>
        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            if (holder is WayPointViewHolder waypointView)
            {
                waypointView.Subscribe( );
            }
            base.OnViewAttachedToWindow( holder );
        }

        public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        {
            if (holder is WayPointViewHolder waypointView)
            {
                waypointView.Unsubscribe( );
            }
            base.OnViewDetachedFromWindow( holder );
        }

        /// <summary>
        /// Only clears the flags on the models. No adapter notification is raised, and attached
        /// holders refresh through their PropertyChanged handlers.
        /// </summary>
        public void UncheckAllItems()
        {
            foreach (var item in _items)
            {
                item.IsSelected = false;
            }
        }

        public void UpdateItems(List<SelectableWaypointViewModel> items)
        {
            _items = items;
            NotifyDataSetChanged( );
        }
    }
}
