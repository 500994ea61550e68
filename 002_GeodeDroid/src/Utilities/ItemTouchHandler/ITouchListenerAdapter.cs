/*
 * Receives row move positions and swipes, with their direction, from a touch handler.
 */
namespace Geode.Droid.Utilities.ItemTouchHandler
{
    public interface ITouchListenerAdapter
    {
        void OnItemMove(int fromPosition, int toPosition);
        void OnSwipe(int position, int direction);
    }
}
