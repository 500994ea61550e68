// Part of the plain stand-in for Android, which can't be had here: AppCompat's toolbar, with a title, child views
// and a menu. Choosing an item of its menu (Menu.PerformIdentifierAction, as a user's tap does) raises
// MenuItemClick.
using System;
using Android.Content;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
            Menu = new MenuBuilder(OnItemChosen);
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public IMenu Menu { get; }

        public string Title { get; set; }

        private bool OnItemChosen(IMenuItem item)
        {
            if (MenuItemClick == null)
            {
                return false;
            }

            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick(this, args);
            return args.Handled;
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }
    }
}
