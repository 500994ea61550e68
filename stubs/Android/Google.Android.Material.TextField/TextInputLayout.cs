// Part of the plain stand-in for Android, which can't be had here: Material's text field, a box around a text entry
// (its child) with a hint and an end icon.
using Android.Content;
using Android.Widget;

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public const int BoxBackgroundOutline = 2;
        public const int EndIconPasswordToggle = 1;
        public const int EndIconDropdownMenu = 3;

        public TextInputLayout(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public int BoxBackgroundMode { get; set; }

        public int EndIconMode { get; set; }

        public string Hint { get; set; }
    }
}
