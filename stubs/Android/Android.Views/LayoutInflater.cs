// Part of the plain stand-in for Android, which can't be had here: builds views from the layout XML files of the
// app's Resources/ folder.
using System;
using Android.Content;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        private LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>
        /// Builds the layout's views; with attachToRoot, adds them to root and returns root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            throw new NotImplementedException();
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
    }
}
