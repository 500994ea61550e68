// Part of the plain stand-in for Android, which can't be had here: Google's flexbox layout, which wraps its children
// into lines (there is no layout pass: it holds its children and its settings), and its settings' values.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Flexbox
{
    public class FlexboxLayout : ViewGroup
    {
        public FlexboxLayout(Context context) : base(context)
        {
        }

        public FlexDirection FlexDirection { get; set; }

        public FlexWrap FlexWrap { get; set; }

        public JustifyContent JustifyContent { get; set; }

        public AlignItems AlignItems { get; set; }

        public AlignContent AlignContent { get; set; }

        public ShowDividers ShowDividerVertical { get; set; }

        public Drawable DividerDrawableVertical { get; set; }
    }

    public enum FlexDirection
    {
        Row = 0
    }

    public enum FlexWrap
    {
        Wrap = 1
    }

    public enum JustifyContent
    {
        FlexStart = 0
    }

    public enum AlignItems
    {
        FlexStart = 0
    }

    public enum AlignContent
    {
        FlexStart = 0
    }

    public enum ShowDividers
    {
        Middle = 2
    }
}
