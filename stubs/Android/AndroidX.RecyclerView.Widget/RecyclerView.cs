// Part of the plain stand-in for Android, which can't be had here: a list view whose adapter makes a view holder per
// item. Setting the adapter, or the adapter's Notify* calls, ask for a layout, which runs later on the main thread (one
// for any number of asks): the holders shown are detached and removed, then for each position the adapter creates a
// holder (OnCreateViewHolder), binds it (OnBindViewHolder), and its view is added and attached. The stand-in makes
// new holders at each layout rather than recycling them. FindViewHolderForAdapterPosition gives the holder shown at
// a position, as a user sees it.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly List<ItemDecoration> _itemDecorations = new List<ItemDecoration>();
        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private bool _layoutRequested;

        public RecyclerView(Context context) : base(context)
        {
        }

        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.RecyclerView = null;
            }

            _adapter = adapter;
            if (adapter != null)
            {
                adapter.RecyclerView = this;
            }

            ScheduleLayout();
        }

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
        }

        public LayoutManager GetLayoutManager() => _layoutManager;

        public void AddItemDecoration(ItemDecoration decor) => _itemDecorations.Add(decor);

        public ItemDecoration GetItemDecorationAt(int index) => _itemDecorations[index];

        /// <summary>
        /// Gets the holder shown for the adapter position, or null.
        /// </summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            return position >= 0 && position < _holders.Count ? _holders[position] : null;
        }

        /// <summary>
        /// Asks for a layout on the main thread, unless one is already asked for.
        /// </summary>
        internal void ScheduleLayout()
        {
            lock (_holders)
            {
                if (_layoutRequested)
                {
                    return;
                }

                _layoutRequested = true;
            }

            new Handler(Looper.MainLooper).Post(Layout);
        }

        private void Layout()
        {
            lock (_holders)
            {
                _layoutRequested = false;
            }

            foreach (var holder in _holders)
            {
                holder.Adapter.OnViewDetachedFromWindow(holder);
            }

            _holders.Clear();
            RemoveAllViews();
            if (_adapter == null)
            {
                return;
            }

            for (var position = 0; position < _adapter.ItemCount; position++)
            {
                var viewType = _adapter.GetItemViewType(position);
                var holder = _adapter.OnCreateViewHolder(this, viewType);
                holder.Adapter = _adapter;
                holder.ItemViewType = viewType;
                holder.AbsoluteAdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position);
                _holders.Add(holder);
                AddView(holder.ItemView);
                _adapter.OnViewAttachedToWindow(holder);
            }
        }

        /// <summary>
        /// Gives the list its items: how many, and a bound view holder for each.
        /// </summary>
        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }

            internal RecyclerView RecyclerView { get; set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            /// <summary>
            /// Called when a holder's view is put on screen (holder is a <see cref="ViewHolder"/>).
            /// </summary>
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
            }

            /// <summary>
            /// Called when a holder's view is taken off screen (holder is a <see cref="ViewHolder"/>).
            /// </summary>
            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
            }

            public void NotifyDataSetChanged() => RecyclerView?.ScheduleLayout();

            public void NotifyItemChanged(int position) => RecyclerView?.ScheduleLayout();

            public void NotifyItemMoved(int fromPosition, int toPosition) => RecyclerView?.ScheduleLayout();
        }

        /// <summary>
        /// Holds the view of one item.
        /// </summary>
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            /// <summary>
            /// Gets the item's position in the adapter when it was bound; -1 before.
            /// </summary>
            public int AbsoluteAdapterPosition { get; internal set; } = -1;

            public int ItemViewType { get; internal set; }

            internal Adapter Adapter { get; set; }
        }

        /// <summary>
        /// Adds to the drawing of the list's items (an ItemTouchHelper is one); with no drawing, it only is there.
        /// </summary>
        public abstract class ItemDecoration : Java.Lang.Object
        {
        }

        /// <summary>
        /// Places the list's item views; with no drawing, it only names the arrangement.
        /// </summary>
        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }
}
