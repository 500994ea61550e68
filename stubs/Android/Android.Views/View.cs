// Part of the plain stand-in for Android, which can't be had here: a view, a node of the view tree. No drawing and
// no layout; the properties the app sets keep their values, ids find views in the tree, clicks and touches reach
// the listeners, and a view hears when its tree is attached to or detached from a window.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        private IOnClickListener _onClickListener;
        private EventHandler _click;
        private float _x;
        private float _y;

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

        public bool Activated { get; set; }

        public float Alpha { get; set; } = 1f;

        public Drawable Background { get; set; }

        public bool Clickable { get; set; }

        public float Elevation { get; set; }

        public bool Enabled { get; set; } = true;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public float Rotation { get; set; }

        public bool Selected { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public ViewStates Visibility { get; set; } = ViewStates.Visible;

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        /// <summary>
        /// Gets whether the view is in a window's tree (see <see cref="OnAttachedToWindow"/>).
        /// </summary>
        public bool IsAttachedToWindow { get; private set; }

        /// <summary>
        /// Gets the token of the view's window; the stand-in has no windows, so it is null.
        /// </summary>
        public IBinder WindowToken => null;

        public bool HasOnClickListeners => _onClickListener != null || _click != null;

        /// <summary>
        /// Raised by <see cref="PerformClick"/>, after the listener given to <see cref="SetOnClickListener"/>.
        /// Adding a handler makes the view clickable, as on Android.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                _click += value;
                Clickable = true;
            }

            remove => _click -= value;
        }

        /// <summary>
        /// Raised by <see cref="DispatchTouchEvent"/> before <see cref="OnTouchEvent"/>; a handler that leaves
        /// <see cref="TouchEventArgs.Handled"/> true consumes the touch.
        /// </summary>
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>
        /// Builds the layout's views; with a root, adds them to it and returns it.
        /// </summary>
        public static View Inflate(Context context, int resource, ViewGroup root)
        {
            return LayoutInflater.From(context).Inflate(resource, root);
        }

        /// <summary>
        /// Finds this view or a descendant with the id; null when there is none or it is of another type.
        /// </summary>
        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public void SetOnClickListener(IOnClickListener listener)
        {
            _onClickListener = listener;
            if (listener != null)
            {
                Clickable = true;
            }
        }

        /// <summary>
        /// Runs the click listener and the <see cref="Click"/> handlers; true when any ran. As on Android, this
        /// does not look at <see cref="Enabled"/>: a user's tap goes through <see cref="DispatchTouchEvent"/>,
        /// which a disabled view ignores.
        /// </summary>
        public virtual bool PerformClick()
        {
            _onClickListener?.OnClick(this);
            _click?.Invoke(this, EventArgs.Empty);
            return HasOnClickListeners;
        }

        /// <summary>
        /// Delivers a touch: to the <see cref="Touch"/> handlers, then, unless they consumed it, to
        /// <see cref="OnTouchEvent"/>. Without layout there is no hit-testing, so a view group does not pass it on
        /// to a child: touch the child itself.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }

            return OnTouchEvent(e);
        }

        /// <summary>
        /// A clickable, enabled view performs a click when the finger lifts; a clickable view consumes the touch
        /// even when disabled.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (Clickable && Enabled && e.Action == MotionEventActions.Up)
            {
                PerformClick();
            }

            return Clickable;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public float GetX() => _x;

        public void SetX(float x) => _x = x;

        public float GetY() => _y;

        public void SetY(float y) => _y = y;

        /// <summary>
        /// Called when the view's tree is attached to a window (an activity's content, a shown dialog), or when
        /// the view is added to a tree that is; a group hears it before its children.
        /// </summary>
        protected virtual void OnAttachedToWindow()
        {
        }

        /// <summary>
        /// Called when the view leaves its window; a group's children hear it before the group.
        /// </summary>
        protected virtual void OnDetachedFromWindow()
        {
        }

        /// <summary>
        /// Called when the view gains or loses focus.
        /// </summary>
        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction,
                                              Rect previouslyFocusedRect)
        {
        }

        /// <summary>
        /// Attaches the view (and a group's children) to the window: the window's owner (an activity's content
        /// view, a dialog) calls this for its root when the window shows.
        /// </summary>
        internal virtual void DispatchAttachedToWindow()
        {
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        /// <summary>
        /// Detaches the view (and a group's children, first) from its window: the window's owner calls this for
        /// its root when the window goes.
        /// </summary>
        internal virtual void DispatchDetachedFromWindow()
        {
            OnDetachedFromWindow();
            IsAttachedToWindow = false;
        }

        /// <summary>
        /// Listens for clicks.
        /// </summary>
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        /// <summary>
        /// A touch given to the <see cref="Touch"/> handlers.
        /// </summary>
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    /// <summary>
    /// What holds a view.
    /// </summary>
    public interface IViewParent
    {
    }
}
