/*
 * Holds actions in a FIFO queue and runs them later, in the order they were added. ExecuteActions
 * drains the queue, including any actions enqueued while it runs.
 */
using System;
using System.Collections.Generic;

namespace Geode.Droid.Utilities
{
    public class DeferredActions
    {
        private readonly Queue<Action> _actions = new Queue<Action>();

        public void AddAction(Action action)
        {
            _actions.Enqueue(action);
        }

        public void ExecuteActions()
        {
            while (_actions.Count > 0)
            {
                _actions.Dequeue()();
            }
        }
    }
}
