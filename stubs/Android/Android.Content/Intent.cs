// Part of the plain stand-in for Android, which can't be had here: an intent, its action, target, data and extras.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth;
using Android.Content.PM;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, System.Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        /// <summary>
        /// Gets the app component (activity, service or receiver type) the intent names, or null.
        /// </summary>
        public System.Type Component { get; }

        public Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public string Package { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// Gets or sets the intent that picks the activities this one may go to.
        /// </summary>
        public Intent Selector { get; set; }

        /// <summary>
        /// Makes the intent for the system's chooser, which lets the user pick the app the target goes to.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetData(Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        /// <summary>
        /// Finds the activity that would take the intent: the app's own activity it names, or a system screen (the
        /// chooser, a Settings page, the Bluetooth prompt); null when no app on the device answers it.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager pm)
        {
            if (Component != null)
            {
                return new ComponentName(Application.Context.PackageName, Component.FullName);
            }

            var system = Action == ActionChooser || Action == BluetoothAdapter.ActionRequestEnable
                || (Action?.StartsWith("android.settings.", StringComparison.Ordinal) ?? false);
            return system ? new ComponentName("android", Action) : null;
        }

        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Java.Lang.Object GetParcelableExtra(string name) => Get(name) as Java.Lang.Object;

        public string GetStringExtra(string name) => Get(name) as string;

        public override string ToString()
        {
            return $"Intent {{ act={Action} dat={Data} typ={Type} cmp={Component?.FullName} }}";
        }

        private Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        private object Get(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }
}
