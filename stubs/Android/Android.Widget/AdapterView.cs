// Part of the plain stand-in for Android, which can't be had here: views whose items come from an adapter, and the
// spinner. As on Android, the selection listener hears of a selection after it is made: setting an adapter selects
// its first item, SetSelection selects a position, and once the main thread's queue reaches the check, the listener
// and ItemSelected hear the selected position, once, if it differs from the one they heard last (the adapter makes
// the item's view for them). A test chooses an item as a user does with SetSelection.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        private const int InvalidPosition = -1;

        private BaseAdapter _adapter;
        private int _reportedPosition = InvalidPosition;
        private bool _checkPosted;

        protected AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public int SelectedItemPosition { get; private set; } = InvalidPosition;

        /// <summary>
        /// Gets or sets the adapter; a new one resets the selection to its first item (none when it is empty).
        /// </summary>
        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _reportedPosition = InvalidPosition;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : InvalidPosition;
                PostSelectionCheck();
            }
        }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            PostSelectionCheck();
        }

        private void PostSelectionCheck()
        {
            if (!_checkPosted)
            {
                _checkPosted = true;
                new Handler(Looper.MainLooper).Post(CheckSelectionChanged);
            }
        }

        private void CheckSelectionChanged()
        {
            _checkPosted = false;
            var position = SelectedItemPosition;
            if (position == _reportedPosition || _adapter == null)
            {
                return;
            }

            _reportedPosition = position;
            if (position < 0)
            {
                OnItemSelectedListener?.OnNothingSelected(this);
                return;
            }

            var view = _adapter.GetView(position, null, this);
            var id = _adapter.GetItemId(position);
            OnItemSelectedListener?.OnItemSelected(this, view, position, id);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
        }

        /// <summary>
        /// Hears selections.
        /// </summary>
        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);

            void OnNothingSelected(AdapterView parent);
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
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

    /// <summary>
    /// Shows the selected item and lets the user choose another from a list.
    /// </summary>
    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context)
        {
        }
    }
}
