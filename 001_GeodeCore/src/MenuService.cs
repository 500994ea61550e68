/*
 * Keeps an in-memory list of menu entries and raises ItemsChanged after each registration, so
 * listeners can re-read Items.
 */
using System;
using System.Collections.Generic;
using Geode.Core.ViewModel;
using Mvvm.Core;

namespace Geode.Core
{
	public class MenuService : IMenuService
	{
		public event EventHandler<EventArgs> ItemsChanged;

		public IReadOnlyCollection<MenuEntry> Items => _items;

		public void RegisterMenuItem(MenuEntry item)
		{
			_items.Add(item);
			// The event carries no details, so subscribers must re-read Items; duplicate entries
			// are added again and raise it again.
			ItemsChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Builds the entry and uses the single-entry path, so the event fires once.
		/// </summary>
		public void RegisterMenuItem(Func<IMenuItem, ScreenChangeMessage> action, string key, string displayText, GeodeIcon icon) =>
			RegisterMenuItem(new MenuEntry(action, key, displayText, icon));

		private readonly List<MenuEntry> _items = new List<MenuEntry>();
	}
}
