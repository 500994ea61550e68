// Part of the plain stand-in for Android, which can't be had here: an intent, its action, target and extras.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        /// <summary>
        /// Gets the app component (activity, service or receiver type) the intent names, or null.
        /// </summary>
        public Type Component { get; }

        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Java.Lang.Object GetParcelableExtra(string name) => Get(name) as Java.Lang.Object;

        public string GetStringExtra(string name) => Get(name) as string;

        private Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        private object Get(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }
}
