using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Geode.Droid;

namespace Geode.Example
{
    /// <summary>
    /// Plays Android's part in starting the app, and no more: the calling thread becomes the main
    /// thread; App is created as Android creates it and gets OnCreate; MainActivity is started with
    /// an intent; the main thread then runs until the activity finishes.
    /// </summary>
    public static class Launcher
    {
        public static void Run()
        {
            Looper.PrepareMainLooper();
            var app = new App(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            app.OnCreate();
            app.RegisterActivityLifecycleCallbacks(new QuitWhenFinished());
            app.StartActivity(new Intent(app, typeof(MainActivity)).AddFlags(ActivityFlags.NewTask));
            Looper.Loop();
        }

        /// <summary>
        /// Ends the main thread's loop once MainActivity is destroyed.
        /// </summary>
        private sealed class QuitWhenFinished : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            public void OnActivityDestroyed(Activity activity)
            {
                if (activity is MainActivity)
                {
                    Looper.MyLooper().Quit();
                }
            }

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
            {
            }

            public void OnActivityPaused(Activity activity)
            {
            }

            public void OnActivityResumed(Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
            {
            }

            public void OnActivityStarted(Activity activity)
            {
            }

            public void OnActivityStopped(Activity activity)
            {
            }
        }
    }
}
