// Part of the stand-in for Microsoft.Maui.Essentials (whose net10.0 build throws here): the app's current activity.
// MAUI learns it from activity lifecycle callbacks that Platform.Init registers; the app never calls Init, so the
// stand-in registers its own callbacks with the application the first time CurrentActivity is read.
using Android.App;
using Android.OS;

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        private static readonly object _lock = new object();
        private static ActivityTracker _tracker;

        /// <summary>
        /// Gets the activity most recently created, started or resumed, or null when there is none or it has been
        /// destroyed. Activities are only seen from the first read on (that read registers the callbacks), so one
        /// already running then is not known until it resumes again.
        /// </summary>
        public static Activity CurrentActivity
        {
            get
            {
                lock (_lock)
                {
                    if (_tracker == null)
                    {
                        _tracker = new ActivityTracker();
                        ((Application)Application.Context).RegisterActivityLifecycleCallbacks(_tracker);
                    }

                    return _tracker.Current;
                }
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
