// Part of the plain stand-in for Android, which can't be had here: a vertical list of rows from an adapter.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Shows a row view from its adapter for each item; a tap on a row (PerformItemClick, as Android's
    /// accessibility does it) is heard by ItemClick.
    /// </summary>
    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>
        /// Gets or sets the adapter; setting it makes the rows.
        /// </summary>
        public new BaseAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                RemoveAllViews();
                for (var position = 0; position < (value?.Count ?? 0); position++)
                {
                    AddView(value.GetView(position, null, this));
                }
            }
        }

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }
}
