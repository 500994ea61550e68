// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the app's current activity.
// As in MAUI, Platform.Init registers activity lifecycle callbacks with the application, from which it learns it.
using Android.App;
using Android.OS;

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        private static readonly object _lock = new object();
        private static ActivityTracker _tracker;

        /// <summary>
        /// Gets the activity most recently created, started or resumed since Init, or null when there is none or
        /// it has been destroyed.
        /// </summary>
        public static Activity CurrentActivity => _tracker?.Current;

        /// <summary>
        /// Follows the application's activities from the given one on (the app calls this in its activity's
        /// OnCreate); once only.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
            lock (_lock)
            {
                if (_tracker == null)
                {
                    _tracker = new ActivityTracker();
                    ((Application)Application.Context).RegisterActivityLifecycleCallbacks(_tracker);
                }

                _tracker.OnActivityCreated(activity, bundle);
            }
        }

        /// <summary>
        /// Keeps the activity that the application's lifecycle callbacks last reported.
        /// </summary>
        private sealed class ActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            private volatile Activity _current;

            public Activity Current => _current;

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => _current = activity;

            public void OnActivityStarted(Activity activity) => _current = activity;

            public void OnActivityResumed(Activity activity) => _current = activity;

            public void OnActivityPaused(Activity activity)
            {
            }

            public void OnActivityStopped(Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
            {
            }

            public void OnActivityDestroyed(Activity activity)
            {
                if (_current == activity)
                {
                    _current = null;
                }
            }
        }
    }
}
