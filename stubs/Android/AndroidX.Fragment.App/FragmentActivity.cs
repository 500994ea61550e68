// Part of the plain stand-in for Android, which can't be had here: an activity that hosts fragments. Its fragments
// follow its lifecycle; back pops its fragment back stack before it finishes the activity.
using Android.App;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        private FragmentManager _fragmentManager;

        /// <summary>
        /// Gets the activity's own fragment manager.
        /// </summary>
        public FragmentManager SupportFragmentManager => _fragmentManager ??= new FragmentManager(this);

        /// <summary>
        /// Pops the fragment back stack now; when it is empty, finishes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }

        internal override void DispatchStateToFragments()
        {
            _fragmentManager?.DispatchActivityState();
        }
    }
}
