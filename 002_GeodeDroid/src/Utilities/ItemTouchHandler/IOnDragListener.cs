/*
 * Called with the holder whose drag should start, as when a drag handle is touched.
 */
using AndroidX.RecyclerView.Widget;

namespace Geode.Droid.Utilities.ItemTouchHandler
{
    public interface IOnDragListener
    {
        void OnStartDrag(RecyclerView.ViewHolder viewHolder);
    }
}
