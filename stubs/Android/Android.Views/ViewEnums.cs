// Part of the plain stand-in for Android, which can't be had here: the view enums the project uses, with Android's
// values.
using System;

namespace Android.Views
{
    /// <summary>
    /// Whether a view shows, and whether it takes room when it doesn't.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    /// <summary>
    /// Where content sits in its box.
    /// </summary>
    [Flags]
    public enum GravityFlags
    {
        Center = 0x11
    }

    /// <summary>
    /// How text is aligned in a view.
    /// </summary>
    public enum TextAlignment
    {
        Center = 4
    }

    /// <summary>
    /// The direction focus moved in.
    /// </summary>
    public enum FocusSearchDirection
    {
        Down = 130
    }
}
