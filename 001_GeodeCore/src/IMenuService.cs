using System;
using System.Collections.Generic;
using Geode.Core.ViewModel;
using Mvvm.Core;

namespace Geode.Core
{
    /// <summary>
    /// The app's menu: the entries registered so far, raising ItemsChanged after each registration.
    /// </summary>
    public interface IMenuService
    {
        event EventHandler<EventArgs> ItemsChanged;

        IReadOnlyCollection<MenuEntry> Items { get; }

        void RegisterMenuItem(MenuEntry item);

        void RegisterMenuItem(Func<IMenuItem, ScreenChangeMessage> action, string key, string displayText, GeodeIcon icon);
    }
}
