/*
 * Shows a list of location items in a RecyclerView and lets the user drag rows into a new order.
 * AddItem treats the caption as the key for an item. When the caption is new, the item is
 * appended. When the caption already exists but the data differs, the item is replaced in place.
 * OnCreateViewHolder connects each holder's drag handle to the drag listener, which starts the
 * drag. When rows move, OnItemMove swaps list entries, notifies the view, and writes the resulting
 * SortOrderId sequence to the view model's settings, saving them through its storage manager.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Resources.Views;
using Geode.Droid.Utilities.ItemTouchHandler;

namespace Geode.Droid.Adapters.LocationInfo
{
    public class LocationInfoViewAdapter : RecyclerView.Adapter, ITouchListenerAdapter
    {
        private readonly IOnDragListener _dragListener;
        /// <summary>
        /// Supplies the settings and storage manager that OnItemMove writes the row order to.
        /// </summary>
        private readonly LocationInfoViewModel _viewModel;

        public LocationInfoViewAdapter(LocationInfoViewModel viewModel, IOnDragListener dragListener)
        {
            _viewModel = viewModel;
            _dragListener = dragListener;
            LocationItems = new List<LocationItemViewModel>();
            NotifyDataSetChanged();
        }

        public override int ItemCount => LocationItems.Count;

        public List<LocationItemViewModel> LocationItems { get; }

        /// <summary>
        /// Every existing row with the same caption is checked, because the loop does not stop at
        /// the first match. Each matching row whose Data differs is replaced and refreshed
        /// individually. A match with equal Data is left alone, and the incoming item is dropped.
        /// </summary>
        public void AddItem(LocationItemViewModel locationItem)
        {
            var exists = false;
            var caption = locationItem.Caption;
            for (var i = 0; i < LocationItems.Count; i++)
            {
                if (caption == LocationItems[i].Caption)
                {
                    exists = true;
                    if (LocationItems[i].Data != locationItem.Data)
                    {
                        LocationItems[i] = locationItem;
                        NotifyItemChanged(i);
                    }
                }
            }

            // Only a caption that is not yet in the list adds a row, and it always goes at the
            // end.
            if (!exists)
            {
                LocationItems.Add(locationItem);
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Empties the backing list without raising any change notification to the RecyclerView.
        /// </summary>
        public void Clear()
        {
            LocationItems.Clear();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as LocationInfoViewHolder;
            // Rebinding moves the property handler from the previous item to this one.
            viewHolder?.Subscribe(LocationItems[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.location_info_view, parent, false);
            var viewHolder = new LocationInfoViewHolder(view);
            // Added once per holder, so a reused holder calls OnStartDrag once per touch.
            viewHolder.DragHandleTouch += (s, e) => {
                _dragListener.OnStartDrag(viewHolder);
            };
            return viewHolder;
        }

        /// <summary>
        /// Adjacent swaps carry the moved item step by step to its target while the rows in between
        /// shift by one. For example, moving from 1 to 3 in [A,B,C,D] gives [A,C,B,D] and then
        /// [A,C,D,B]. Moving from 3 to 1 runs the same walk downwards.
        /// </summary>
        public void OnItemMove(int fromPosition, int toPosition)
        {
            if (fromPosition < toPosition)
            {
                for (var i = fromPosition; i < toPosition; i++)
                {
                    (LocationItems[i], LocationItems[i + 1]) = (LocationItems[i + 1], LocationItems[i]);
                }
            }
            else
            {
                for (var i = fromPosition; i > toPosition; i--)
                {
                    (LocationItems[i], LocationItems[i - 1]) = (LocationItems[i - 1], LocationItems[i]);
                }
            }

            NotifyItemMoved(fromPosition, toPosition);

            // The device settings will store our preferred location item order 
            _viewModel.Settings.LocationItemOrder = LocationItems.Select(x => x.SortOrderId).ToArray();
            // The order is saved on every move callback, not once when the drag ends.
            _viewModel.Settings.Save(_viewModel.StorageManager);
        }

        public void OnSwipe(int position, int direction)
        {
        }
    }
}
