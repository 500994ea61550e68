// Part of the plain stand-in for Android, which can't be had here: adapters, which give a list's items and make a
// view for each. ArrayAdapter makes a row from its layout resource, whose root is a text view, and shows the
// item's text in it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        /// <summary>
        /// Makes (or, given the view of an earlier row, refills) the view of the item at the position.
        /// </summary>
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// Makes the view of the item in an open drop-down list; the same as <see cref="GetView"/> unless
        /// overridden.
        /// </summary>
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }
    }

    /// <summary>
    /// An adapter over a list of objects, each shown as its text.
    /// </summary>
    public class ArrayAdapter : BaseAdapter
    {
        private readonly int _resource;

        public ArrayAdapter(Context context, int resource, IList objects)
        {
            Context = context;
            _resource = resource;
            Objects = objects;
        }

        public Context Context { get; }

        public override int Count => Objects.Count;

        private protected IList Objects { get; }

        /// <summary>
        /// Gets the item, when it is a Java object (see ArrayAdapter&lt;T&gt;.GetItem for any item).
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => Objects[position] as Java.Lang.Object;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)(convertView ?? LayoutInflater.From(Context).Inflate(_resource, parent, false));
            view.Text = Objects[position]?.ToString();
            return view;
        }
    }

    /// <summary>
    /// An adapter over a list of T.
    /// </summary>
    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects)
            : base(context, resource, objects as IList ?? objects.ToList())
        {
        }

        public new T GetItem(int position) => (T)Objects[position];
    }
}
