// Part of the plain stand-in for Android, which can't be had here: a fragment, a part of an activity's screen with a
// lifecycle of its own. Its FragmentManager moves it through its steps on the main thread, following the activity:
// OnCreate, OnCreateView (its view put into its container), OnViewCreated, OnStart, OnResume; and back down:
// OnPause, OnStop, OnDestroyView (its view taken out), OnDestroy.
using Android.Content;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        /// <summary>
        /// Gets the activity the fragment is attached to; null before it is added and after it is destroyed.
        /// </summary>
        public FragmentActivity Activity { get; private set; }

        public Context Context => Activity;

        /// <summary>
        /// Gets the view OnCreateView gave, while the fragment has one.
        /// </summary>
        public View View { get; internal set; }

        public string Tag { get; private set; }

        internal FragmentManager Manager { get; private set; }

        internal int ContainerId { get; private set; }

        internal FragmentState State { get; private set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Gives the fragment's view; null for none.
        /// </summary>
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Attaches the fragment to its manager's activity, in the container with the id (0: none).
        /// </summary>
        internal void Attach(FragmentManager manager, int containerId, string tag)
        {
            Manager = manager;
            Activity = manager.Activity;
            ContainerId = containerId;
            Tag = tag ?? Tag;
        }

        /// <summary>
        /// Runs the fragment's lifecycle steps up or down to the state.
        /// </summary>
        internal void MoveTo(FragmentState target)
        {
            while (State < target)
            {
                switch (State)
                {
                    case FragmentState.Detached:
                        OnCreate(null);
                        break;
                    case FragmentState.Created:
                        PerformCreateView();
                        break;
                    case FragmentState.ViewCreated:
                        PerformStart();
                        break;
                    default:
                        OnResume();
                        break;
                }

                State++;
            }

            while (State > target)
            {
                switch (State)
                {
                    case FragmentState.Resumed:
                        OnPause();
                        break;
                    case FragmentState.Started:
                        OnStop();
                        break;
                    case FragmentState.ViewCreated:
                        PerformDestroyView();
                        break;
                    default:
                        OnDestroy();
                        Activity = null;
                        Manager = null;
                        break;
                }

                State--;
            }
        }

        /// <summary>
        /// Makes the fragment's view and puts it into its container, which then holds only it.
        /// </summary>
        internal virtual void PerformCreateView()
        {
            ViewGroup container = null;
            if (ContainerId != 0)
            {
                container = Activity.FindViewById<ViewGroup>(ContainerId)
                    ?? throw new Java.Lang.IllegalArgumentException($"No view found for id {ContainerId} for fragment {GetType().Name}");
            }

            View = OnCreateView(LayoutInflater.From(Activity), container, null);
            if (View == null)
            {
                return;
            }

            if (container != null)
            {
                container.RemoveAllViews();
                container.AddView(View);
            }

            OnViewCreated(View, null);
        }

        internal virtual void PerformStart()
        {
            OnStart();
        }

        /// <summary>
        /// Destroys the fragment's view and takes it out of its container.
        /// </summary>
        internal virtual void PerformDestroyView()
        {
            OnDestroyView();
            (View?.Parent as ViewGroup)?.RemoveView(View);
            View = null;
        }
    }

    /// <summary>
    /// The steps of a fragment's lifecycle, in order.
    /// </summary>
    internal enum FragmentState
    {
        Detached,
        Created,
        ViewCreated,
        Started,
        Resumed
    }
}
