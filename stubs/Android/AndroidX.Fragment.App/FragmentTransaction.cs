// Part of the plain stand-in for Android, which can't be had here: a fragment transaction, changes to an activity's
// fragments that Commit runs together later on the main thread. Replace removes the fragments in the container and
// adds the new one; on the back stack, popping the transaction reverses it.
using System.Collections.Generic;
using System.Linq;

namespace AndroidX.Fragment.App
{
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Operation> _operations = new List<Operation>();
        private bool _addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Gets the fragments the transaction removed when it ran.
        /// </summary>
        internal IEnumerable<Fragment> Removed => _operations.SelectMany(o => o.Removed);

        public FragmentTransaction Add(Fragment fragment, string tag) => Enlist(OperationKind.Add, 0, fragment, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) =>
            Enlist(OperationKind.Replace, containerViewId, fragment, tag);

        public FragmentTransaction Remove(Fragment fragment) => Enlist(OperationKind.Remove, 0, fragment, null);

        /// <summary>
        /// Puts the transaction on the back stack when it runs, so that popping it reverses it.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            _addToBackStack = true;
            return this;
        }

        /// <summary>
        /// Runs the transaction later on the main thread.
        /// </summary>
        /// <returns>The back stack entry's index, or -1 when the transaction is not put on the back stack.</returns>
        public int Commit() => _manager.Enqueue(this, _addToBackStack);

        internal void Run()
        {
            foreach (var operation in _operations)
            {
                switch (operation.Kind)
                {
                    case OperationKind.Add:
                        _manager.Add(operation.Fragment, operation.ContainerId, operation.Tag);
                        break;
                    case OperationKind.Replace:
                        foreach (var old in _manager.InContainer(operation.ContainerId))
                        {
                            operation.Removed.Add(old);
                            _manager.Remove(old, _addToBackStack);
                        }

                        _manager.Add(operation.Fragment, operation.ContainerId, operation.Tag);
                        break;
                    default:
                        operation.Removed.Add(operation.Fragment);
                        _manager.Remove(operation.Fragment, _addToBackStack);
                        break;
                }
            }
        }

        /// <summary>
        /// Undoes the transaction, last change first: what it added is destroyed, what it removed comes back.
        /// </summary>
        internal void Reverse()
        {
            foreach (var operation in Enumerable.Reverse(_operations))
            {
                if (operation.Kind != OperationKind.Remove)
                {
                    _manager.Remove(operation.Fragment, false);
                }

                foreach (var old in operation.Removed)
                {
                    _manager.Add(old, old.ContainerId, null);
                }

                operation.Removed.Clear();
            }
        }

        private FragmentTransaction Enlist(OperationKind kind, int containerId, Fragment fragment, string tag)
        {
            _operations.Add(new Operation { Kind = kind, ContainerId = containerId, Fragment = fragment, Tag = tag });
            return this;
        }

        private enum OperationKind
        {
            Add,
            Replace,
            Remove
        }

        private sealed class Operation
        {
            public OperationKind Kind { get; set; }

            public int ContainerId { get; set; }

            public Fragment Fragment { get; set; }

            public string Tag { get; set; }

            public List<Fragment> Removed { get; } = new List<Fragment>();
        }
    }
}
