// Part of the plain stand-in for Android, which can't be had here: a view that holds child views. A child added to
// a group that is in a window is attached to it too; a child removed from it is detached.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public partial class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child)
        {
            _children.Add(child);
            child.Parent = this;
            if (IsAttachedToWindow)
            {
                child.DispatchAttachedToWindow();
            }
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                Detach(child);
            }
        }

        public virtual void RemoveAllViews()
        {
            var children = _children.ToArray();
            _children.Clear();
            foreach (var child in children)
            {
                Detach(child);
            }
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }

            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in _children.ToArray())
            {
                child.DispatchAttachedToWindow();
            }
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in _children.ToArray())
            {
                child.DispatchDetachedFromWindow();
            }

            base.DispatchDetachedFromWindow();
        }

        private static void Detach(View child)
        {
            if (child.IsAttachedToWindow)
            {
                child.DispatchDetachedFromWindow();
            }

            child.Parent = null;
        }

        /// <summary>
        /// How big a child asks to be: a size in pixels, or <see cref="MatchParent"/> or <see cref="WrapContent"/>.
        /// </summary>
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        /// <summary>
        /// Layout params with margins, in pixels.
        /// </summary>
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }
        }
    }
}
