// Part of the plain stand-in for Android, which can't be had here: a layout manager that places items in a column.
using Android.Content;

namespace AndroidX.RecyclerView.Widget
{
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }
}
