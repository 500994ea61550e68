/*
 * A navigation menu entry for the view layer. It holds a fixed key, icon and debug flag, plus
 * bindable text, description and selection state, and a command that passes the entry itself back
 * to the callback its creator supplied, so one callback can serve many entries and tell them apart
 * by Key.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    public class MenuItem : UIDispatcherViewModelBase, IMenuItem
    {
        /// <summary>
        /// Values meant for Key; the class itself never compares against them, so mapping a key to
        /// a screen is left to the callback.
        /// </summary>
        public const string About = "About";

        public const string AppSettings = "AppSettings";

        public const string Config = "Config";

        public const string DeviceSetup = "DeviceSetup";

        public const string HelpAndFeedback = "HelpAndFeedback";

        public const string Home = "Home";

        public const string LocationDriver = "LocationDriver";

        public const string ManageProfiles = "ManageProfiles";

        public const string ConfigureTcpServer = "ConfigureTcpServer";

        public const string VirtualPortDriver = "VirtualPortDriver";

        public const string WebView = "WebView";

        private readonly Action<MenuItem> _action;

        private string _description;

        private bool _isSelected;

        private ICommand _selectedCommand;

        private string _text;

        /// <summary>
        /// Shorter overload that forwards a null description, so the icon can be given positionally
        /// before the debug flag.
        /// </summary>
        public MenuItem(Action<MenuItem> action, string key, string displayText, GeodeIcon icon, bool isDebugItem = false)
            : this(action, key, displayText, null, icon, isDebugItem)
        {
        }

        public MenuItem(Action<MenuItem> action, string key, string displayText, string description, GeodeIcon icon = GeodeIcon.None, bool isDebugItem = false)
        {
            _action = action;
            Key = key;
            Text = displayText;
            Description = description;
            Icon = icon;
            IsDebugItem = isDebugItem;
        }

        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }

        public GeodeIcon Icon { get; }

        public bool IsDebugItem { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public string Key { get; }

        /// <summary>
        /// Built on first read and reused after that, so bindings always see the same command
        /// instance.
        /// </summary>
        public ICommand SelectedCommand => _selectedCommand ?? (_selectedCommand = new RelayCommand(Select));

        public string Text
        {
            get { return _text; }
            set { Set(ref _text, value); }
        }

        /// <summary>
        /// IsSelected is not changed here; setting it is left to the callback or the view.
        /// </summary>
        private void Select()
        {
            _action(this);
        }
    }
}
