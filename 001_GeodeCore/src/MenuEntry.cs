/*
 * Describes one menu entry: a key, display text and icon, plus a function that turns the chosen
 * menu item into the screen-change message used to navigate.
 */
using Geode.Core.ViewModel;
using Mvvm.Core;
using System;

namespace Geode.Core
{
    public class MenuEntry
    {
        public MenuEntry(Func<IMenuItem, ScreenChangeMessage> action, string key, string displayText, GeodeIcon icon)
        {
            Action = action;
            Key = key;
            DisplayText = displayText;
            Icon = icon;
        }

        public Func<IMenuItem, ScreenChangeMessage> Action { get; set; }

        public string DisplayText { get; set; }

        public GeodeIcon Icon { get; set; }

        public string Key { get; set; }

    }
}
