// Part of the plain stand-in for Android, which can't be had here: a layout manager that places items in a grid.
using Android.Content;

namespace AndroidX.RecyclerView.Widget
{
    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
        }
    }
}
