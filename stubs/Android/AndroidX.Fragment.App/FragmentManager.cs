// Part of the plain stand-in for Android, which can't be had here: an activity's fragment manager, which runs the
// activity's fragment transactions on the main thread and keeps its back stack. Its fragments follow the activity's
// lifecycle; a fragment removed by a transaction on the back stack keeps its state without a view until the
// transaction is popped.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> _fragments = new List<Fragment>();
        private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();

        internal FragmentManager(FragmentActivity activity)
        {
            Activity = activity;
        }

        /// <summary>
        /// Gets the fragments now added, in the order they were added.
        /// </summary>
        public IList<Fragment> Fragments => _fragments.ToList();

        public int BackStackEntryCount => _backStack.Count;

        internal FragmentActivity Activity { get; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>
        /// Reverses the last transaction on the back stack, later on the main thread.
        /// </summary>
        public void PopBackStack()
        {
            new Handler(Looper.MainLooper).Post(() => PopBackStackImmediate());
        }

        /// <summary>
        /// Reverses the last transaction on the back stack now (on the main thread); false when the back stack is
        /// empty.
        /// </summary>
        public bool PopBackStackImmediate()
        {
            if (_backStack.Count == 0)
            {
                return false;
            }

            var transaction = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            transaction.Reverse();
            return true;
        }

        /// <summary>
        /// Runs the transaction later on the main thread.
        /// </summary>
        internal int Enqueue(FragmentTransaction transaction, bool addToBackStack)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                transaction.Run();
                if (addToBackStack)
                {
                    _backStack.Add(transaction);
                }
            });
            return addToBackStack ? _backStack.Count : -1;
        }

        internal IEnumerable<Fragment> InContainer(int containerId) => _fragments.Where(f => f.ContainerId == containerId).ToList();

        /// <summary>
        /// Adds the fragment and brings it to the activity's state.
        /// </summary>
        internal void Add(Fragment fragment, int containerId, string tag)
        {
            fragment.Attach(this, containerId, tag);
            _fragments.Add(fragment);
            fragment.MoveTo(TargetState);
        }

        /// <summary>
        /// Removes the fragment: kept without a view when a back-stack transaction may bring it back, destroyed
        /// otherwise.
        /// </summary>
        internal void Remove(Fragment fragment, bool keep)
        {
            _fragments.Remove(fragment);
            fragment.MoveTo(keep ? FragmentState.Created : FragmentState.Detached);
        }

        /// <summary>
        /// Brings the fragments to the activity's new state; all are destroyed with it.
        /// </summary>
        internal void DispatchActivityState()
        {
            foreach (var fragment in _fragments.ToList())
            {
                fragment.MoveTo(TargetState);
            }

            if (Activity.State == ActivityState.Destroyed)
            {
                foreach (var fragment in _backStack.SelectMany(t => t.Removed).ToList())
                {
                    fragment.MoveTo(FragmentState.Detached);
                }
            }
        }

        private FragmentState TargetState => Activity.State == ActivityState.Destroyed ? FragmentState.Detached : (FragmentState)((int)Activity.State + 1);
    }
}
