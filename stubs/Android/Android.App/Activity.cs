// Part of the plain stand-in for Android, which can't be had here: an activity, one screen of the app. Activities
// are created from the intents that name them and run their lifecycle on the main thread, in one task: starting one
// pauses the one on top, runs the new one's OnCreate, OnStart and OnResume, then stops the old one; finishing the
// top one pauses it, resumes the one below and stops and destroys it. Each base step (base.OnCreate and so on)
// calls the application's activity lifecycle callbacks, as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Activity : Context
    {
        private static readonly List<Activity> BackStack = new List<Activity>();

        private View _content;

        /// <summary>
        /// Gets or sets the intent that started the activity.
        /// </summary>
        public virtual Intent Intent { get; set; }

        /// <summary>
        /// Gets whether Finish was called.
        /// </summary>
        public virtual bool IsFinishing { get; private set; }

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);

        internal ActivityState State { get; private set; }

        /// <summary>
        /// Makes the layout the activity's content.
        /// </summary>
        public virtual void SetContentView(int layoutResID)
        {
            _content = LayoutInflater.From(this).Inflate(layoutResID, null);
        }

        /// <summary>
        /// Finds the view with the id in the activity's content; null when there is none or it is of another type.
        /// </summary>
        public T FindViewById<T>(int id) where T : View => _content?.FindViewById<T>(id);

        /// <summary>
        /// Called when the user presses back; finishes the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// Finishes the activity: later on the main thread it is paused, taken off the task (resuming the one below
        /// when it was on top), stopped and destroyed.
        /// </summary>
        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }

            IsFinishing = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                var wasOnTop = BackStack.LastOrDefault() == this;
                MoveTo(ActivityState.Started);
                BackStack.Remove(this);
                if (wasOnTop)
                {
                    BackStack.LastOrDefault()?.MoveTo(ActivityState.Resumed);
                }

                MoveTo(ActivityState.Destroyed);
            });
        }

        /// <summary>
        /// Starts the activity for a result. The stand-in's system screens (the Bluetooth prompt and the like) show
        /// nothing and give no result; an activity of the app is started as by StartActivity.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            StartActivity(intent);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityStarted(this));
        }

        protected virtual void OnResume()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            Application.DispatchActivityLifecycle(c => c.OnActivityDestroyed(this));
        }

        /// <summary>
        /// Creates the activity the intent names and brings it to the top of the task; on the main thread. With
        /// <see cref="ActivityFlags.SingleTop"/>, an activity of that type already on top stays and nothing starts.
        /// </summary>
        internal static void Launch(Intent intent)
        {
            var top = BackStack.LastOrDefault();
            if (top != null && top.GetType() == intent.Component && intent.Flags.HasFlag(ActivityFlags.SingleTop))
            {
                return;
            }

            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            top?.MoveTo(ActivityState.Started);
            BackStack.Add(activity);
            activity.MoveTo(ActivityState.Resumed);
            top?.MoveTo(ActivityState.Created);
        }

        /// <summary>
        /// Tells the activity's fragments the activity's new state; they follow it up after each step and down before.
        /// </summary>
        internal virtual void DispatchStateToFragments()
        {
        }

        private void MoveTo(ActivityState target)
        {
            while (State < target)
            {
                State++;
                switch (State)
                {
                    case ActivityState.Created:
                        OnCreate(null);
                        break;
                    case ActivityState.Started:
                        OnStart();
                        break;
                    default:
                        OnResume();
                        break;
                }

                DispatchStateToFragments();
                if (State == ActivityState.Resumed && _content != null && !_content.IsAttachedToWindow)
                {
                    // The window shows its content from the first resume until the activity is destroyed.
                    _content.DispatchAttachedToWindow();
                }
            }

            while (State > target)
            {
                var leaving = State;
                State--;
                DispatchStateToFragments();
                switch (leaving)
                {
                    case ActivityState.Resumed:
                        OnPause();
                        break;
                    case ActivityState.Started:
                        OnStop();
                        break;
                    default:
                        if (_content != null && _content.IsAttachedToWindow)
                        {
                            _content.DispatchDetachedFromWindow();
                        }

                        OnDestroy();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The steps of an activity's lifecycle, in order; a new activity and a destroyed one are both at the first.
    /// </summary>
    internal enum ActivityState
    {
        Destroyed,
        Created,
        Started,
        Resumed
    }
}
