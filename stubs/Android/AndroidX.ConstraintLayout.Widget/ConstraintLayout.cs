// Part of the plain stand-in for Android, which can't be had here: AndroidX's layout that places children by
// constraints (there is no layout pass: it holds its children).
using Android.Content;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }
    }
}
