/*
 * Configures RecyclerView drag-and-drop: a long press starts a drag, swiping is turned off, and
 * each accepted move is reported to the adapter by absolute position.
 */
using AndroidX.RecyclerView.Widget;

namespace Geode.Droid.Utilities.ItemTouchHandler
{
    internal class ItemTouchHelperHandler : ItemTouchHelper.Callback
    {
        readonly ITouchListenerAdapter _adapter;

        public ItemTouchHelperHandler(ITouchListenerAdapter adapter) => _adapter = adapter;

        public override bool IsItemViewSwipeEnabled => false;

        public override bool IsLongPressDragEnabled => true;

        /// <summary>
        /// Only grid layouts are supported, with dragging in all four directions and no swipe
        /// directions. Any other layout manager throws.
        /// </summary>
        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            var layout = recyclerView.GetLayoutManager();
            // Enables movement with long press for grid layout
            if (layout is GridLayoutManager)
            {
                const int dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down |
                                      ItemTouchHelper.Left | ItemTouchHelper.Right;

                const int swipeFlags = 0;
                return MakeMovementFlags(dragFlags, swipeFlags);
            }
            throw new System.NotImplementedException($"Using this type of layout manager: ${layout.GetType()} has not been implemented.");
        }

        /// <summary>
        /// Only drags between items of the same view type are accepted. A false result leaves both
        /// items where they are.
        /// </summary>
        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder source, RecyclerView.ViewHolder target)
        {
            // Return if attempts to drop below list being added. Allow add item view be after list...
            if (source.ItemViewType != target.ItemViewType)
            {
                return false;
            }
            // Returning true tells ItemTouchHelper that the move is done, e.g. dragging item 2
            // onto item 5 calls OnItemMove(2, 5).
            _adapter.OnItemMove(source.AbsoluteAdapterPosition, target.AbsoluteAdapterPosition);
            return true;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Forwards the swipe with the item's position and direction.
            _adapter.OnSwipe(viewHolder.AbsoluteAdapterPosition, direction);
        }
    }
}
