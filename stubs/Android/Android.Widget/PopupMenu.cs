// Part of the plain stand-in for Android, which can't be had here: a menu that pops up by a view. Its items come
// from a menu resource (menu/*.xml: item elements with android:id and android:title). What a user sees and picks is
// where a test can reach it: PopupMenu.Shown is the menu on screen, and Shown.Menu.PerformIdentifierAction(id,
// MenuPerformFlags.None) picks an item, which runs the click listener and closes the menu.
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Widget
{
    public class PopupMenu : Java.Lang.Object
    {
        private IOnMenuItemClickListener _listener;

        public PopupMenu(Context context, View anchor)
        {
            Menu = new MenuBuilder(OnItemChosen);
        }

        /// <summary>
        /// Gets the popup menu on screen, or null: the stand-in's way for a test to see and pick what a user does.
        /// </summary>
        public static PopupMenu Shown { get; private set; }

        public IMenu Menu { get; }

        /// <summary>
        /// Adds the items of the menu resource.
        /// </summary>
        public void Inflate(int menuRes)
        {
            foreach (var item in ResourceTable.LoadXml(menuRes).Elements("item"))
            {
                var id = (string)item.Attribute(ResourceTable.AndroidNs + "id");
                var title = (string)item.Attribute(ResourceTable.AndroidNs + "title");
                Menu.Add(0, id == null ? 0 : ResourceTable.IdOf(id), 0,
                         title == null ? null : ResourceTable.Text(title));
            }
        }

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _listener = listener;

        public void Show() => Shown = this;

        /// <summary>
        /// Closes the menu, as a tap outside it does.
        /// </summary>
        public void Dismiss()
        {
            if (Shown == this)
            {
                Shown = null;
            }
        }

        private bool OnItemChosen(IMenuItem item)
        {
            Dismiss();
            return _listener != null && _listener.OnMenuItemClick(item);
        }

        /// <summary>
        /// Hears which item was picked.
        /// </summary>
        public interface IOnMenuItemClickListener
        {
            bool OnMenuItemClick(IMenuItem item);
        }
    }
}
