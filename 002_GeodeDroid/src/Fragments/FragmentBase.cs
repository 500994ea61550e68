using System;

using AndroidX.Fragment.App;

using Microsoft.Maui.ApplicationModel;

using Mvvm.Core;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// Base for screens driven by a screen-change message; subclasses cast Message to their own type and give the
    /// screen's title.
    /// </summary>
    public abstract class FragmentBase : Fragment, IDroidViewControl
    {
        public ScreenChangeMessage Message { get; set; }

        /// <summary>
        /// Gets the title of the screen.
        /// </summary>
        protected abstract string Title { get; }

        public virtual void LoadViewModel(ScreenChangeMessage msg)
        {
            Message = msg;
        }

        /// <summary>
        /// Runs the update of the views on the main thread (a view model may raise its changes on any thread), while
        /// the fragment still has its view.
        /// </summary>
        protected void UpdateViewOnMainThread(Action update)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (View != null)
                {
                    update();
                }
            });
        }
    }
}
