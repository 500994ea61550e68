// Part of the plain stand-in for Android, which can't be had here: the application, which Android creates before
// any of its components. Until a program creates its own, Application.Context is a plain one. The application
// hears of every activity's lifecycle through the callbacks registered on it.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public partial class Application : Android.Content.Context
    {
        private static Application _context;

        private readonly List<IActivityLifecycleCallbacks> _activityLifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            _context = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _context = this;
        }

        /// <summary>
        /// Gets the context of the application the process runs.
        /// </summary>
        public static Android.Content.Context Context => _context ?? new Application();

        public virtual void OnCreate()
        {
        }

        /// <summary>
        /// Registers callbacks that hear, on the main thread, each step of every activity's lifecycle.
        /// </summary>
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            _activityLifecycleCallbacks.Add(callback);
        }

        /// <summary>
        /// Calls the callbacks registered on the process's application.
        /// </summary>
        internal static void DispatchActivityLifecycle(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in _context?._activityLifecycleCallbacks.ToArray() ?? Array.Empty<IActivityLifecycleCallbacks>())
            {
                call(callback);
            }
        }

        /// <summary>
        /// Hears an activity's lifecycle; each is called from the activity's own step (its base OnCreate and so on).
        /// </summary>
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityDestroyed(Activity activity);
        }
    }
}
