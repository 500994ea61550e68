// Part of the plain stand-in for Android, which can't be had here: Material's floating action button.
using Android.Content;
using Android.Widget;

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }
    }
}
