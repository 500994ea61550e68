// Part of the plain stand-in for Android, which can't be had here: AndroidX's card, a frame with rounded corners and
// a shadow.
using Android.Content;
using Android.Widget;

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Gets or sets the corner radius in pixels.
        /// </summary>
        public float Radius { get; set; }

        public bool UseCompatPadding { get; set; }
    }
}
