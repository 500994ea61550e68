// Part of the plain stand-in for Android, which can't be had here: the window of a dialog. No drawing: its decor view
// is the view tree the dialog shows, where a test finds the views a user sees.
using System;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        private readonly Func<View> _decorView;

        internal Window(Func<View> decorView)
        {
            _decorView = decorView;
        }

        /// <summary>
        /// Gets the top of the window's view tree: the stand-in's is the dialog's content view.
        /// </summary>
        public View DecorView => _decorView();
    }
}
