using System;
using System.Threading.Tasks;

namespace GARRINIX.Ntrip
{
    /// <summary>
    /// Event data whose handlers do asynchronous work and can mark the event as handled.
    /// </summary>
    public class HandledAsyncEventArgs : EventArgs
    {
        /// <summary>
        /// Gets whether a handler marked the event as handled.
        /// </summary>
        public bool Handled { get; private set; }

        /// <summary>
        /// Runs <paramref name="handler"/> and returns its task.
        /// </summary>
        public Task HandleAsync(Func<Task> handler)
        {
            return handler();
        }

        /// <summary>
        /// Marks the event as handled.
        /// </summary>
        public void SetHandled()
        {
            Handled = true;
        }
    }
}
