// Part of the plain stand-in for Android, which can't be had here: views that show an image (a drawable).
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        /// <summary>
        /// Shows the drawable resource.
        /// </summary>
        public void SetImageResource(int resId) => Drawable = Context.GetDrawable(resId);

        /// <summary>
        /// Tints the image; there is no drawing, so nothing is kept.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }

    /// <summary>
    /// A clickable image.
    /// </summary>
    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }
    }
}
