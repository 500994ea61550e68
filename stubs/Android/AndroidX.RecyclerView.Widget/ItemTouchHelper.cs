// Part of the plain stand-in for Android, which can't be had here: drag and swipe of a RecyclerView's items. The user
// drags; as on Android, each step of a drag over another item is the callback's OnMove(recyclerView, dragged,
// target), so a test moves an item by calling the callback's OnMove with the holders at the two positions. As on
// Android, the helper attaches to its list as one of the list's item decorations.
namespace AndroidX.RecyclerView.Widget
{
    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;

        private readonly Callback _callback;
        private RecyclerView _recyclerView;

        public ItemTouchHelper(Callback callback)
        {
            _callback = callback;
        }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            _recyclerView = recyclerView;
            recyclerView.AddItemDecoration(this);
        }

        /// <summary>
        /// Starts a drag of the item, as a long press does: asks the callback the item's movement flags; the user's
        /// moves then reach the callback's OnMove.
        /// </summary>
        public void StartDrag(RecyclerView.ViewHolder viewHolder)
        {
            _callback.GetMovementFlags(_recyclerView, viewHolder);
        }

        /// <summary>
        /// Says which drags and swipes an item allows, and what a drag or a swipe does.
        /// </summary>
        public abstract class Callback : Java.Lang.Object
        {
            public virtual bool IsItemViewSwipeEnabled => true;

            public virtual bool IsLongPressDragEnabled => true;

            /// <summary>
            /// Packs the directions (Up, Down, Left, Right) an item may be dragged and swiped in: idle state in bits
            /// 0-7 (both), swipe in bits 8-15, drag in bits 16-23.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags)
            {
                return (swipeFlags | dragFlags) | (swipeFlags << 8) | (dragFlags << 16);
            }

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            /// <summary>
            /// Called as the dragged item passes over the target; true when the adapter moved the item.
            /// </summary>
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }
    }
}
