// Part of the plain stand-in for Android, which can't be had here: a view, a node of the view tree. No drawing;
// the properties the app sets keep their values, and ids find views in the tree.
using Android.Content;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public virtual int Id { get; set; } = -1;

        /// <summary>
        /// Gets the view group that holds this view, or null.
        /// </summary>
        public IViewParent Parent { get; internal set; }

        /// <summary>
        /// Finds this view or a descendant with the id; null when there is none or it is of another type.
        /// </summary>
        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    /// <summary>
    /// What holds a view.
    /// </summary>
    public interface IViewParent
    {
    }
}
