using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Geode.Core
{
    /// <summary>
    /// Event data whose handlers can do asynchronous work: each handler passes its work to
    /// HandleAsync, and the raiser (InvokeAsync) waits for all of it.
    /// </summary>
    public class AsyncEventArgs : EventArgs
    {
        private readonly List<Task> _deferrals = new List<Task>();

        /// <summary>
        /// Starts <paramref name="handler"/> and registers its task, so the raiser awaits it.
        /// </summary>
        public Task HandleAsync(Func<Task> handler)
        {
            Task task = handler();
            lock (_deferrals)
            {
                _deferrals.Add(task);
            }

            return task;
        }

        /// <summary>
        /// Completes when every registered task has completed.
        /// </summary>
        internal Task WhenHandled()
        {
            lock (_deferrals)
            {
                return Task.WhenAll(_deferrals.ToArray());
            }
        }
    }
}
