// Part of the plain stand-in for Android, which can't be had here: the actions a receiver listens for.
using System.Collections.Generic;

namespace Android.Content
{
    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }
}
