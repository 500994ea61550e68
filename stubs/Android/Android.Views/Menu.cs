// Part of the plain stand-in for Android, which can't be had here: menus and their items. A menu's owner (a toolbar,
// a popup menu) decides what choosing an item does; a test chooses an item as a user does with
// IMenu.PerformIdentifierAction.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    /// <summary>
    /// A list of menu items.
    /// </summary>
    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);

        void Clear();

        int Size();

        IMenuItem GetItem(int index);

        /// <summary>
        /// Chooses the item with the id; false when there is none or nothing handled it.
        /// </summary>
        bool PerformIdentifierAction(int id, MenuPerformFlags flags);
    }

    /// <summary>
    /// An item of a menu.
    /// </summary>
    public interface IMenuItem
    {
        int ItemId { get; }

        string Title { get; }
    }

    /// <summary>
    /// How <see cref="IMenu.PerformIdentifierAction"/> treats the menu after the action.
    /// </summary>
    public enum MenuPerformFlags
    {
        None = 0
    }

    /// <summary>
    /// The menu a toolbar or popup menu holds; choosing an item calls the owner's handler.
    /// </summary>
    internal sealed class MenuBuilder : IMenu
    {
        private readonly List<IMenuItem> _items = new List<IMenuItem>();
        private readonly Func<IMenuItem, bool> _onItemChosen;

        public MenuBuilder(Func<IMenuItem, bool> onItemChosen)
        {
            _onItemChosen = onItemChosen;
        }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItemImpl(itemId, title);
            _items.Add(item);
            return item;
        }

        public void Clear() => _items.Clear();

        public int Size() => _items.Count;

        public IMenuItem GetItem(int index) => _items[index];

        public bool PerformIdentifierAction(int id, MenuPerformFlags flags)
        {
            var item = _items.Find(i => i.ItemId == id);
            return item != null && _onItemChosen(item);
        }

        private sealed class MenuItemImpl : IMenuItem
        {
            public MenuItemImpl(int itemId, string title)
            {
                ItemId = itemId;
                Title = title;
            }

            public int ItemId { get; }

            public string Title { get; }
        }
    }
}
