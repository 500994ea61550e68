// Part of the plain stand-in for Android, which can't be had here: Material's round progress indicator.
using Android.Content;
using Android.Widget;

namespace Google.Android.Material.ProgressIndicator
{
    public class CircularProgressIndicator : ProgressBar
    {
        public CircularProgressIndicator(Context context) : base(context)
        {
        }
    }
}
