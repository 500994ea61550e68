using System;
using System.Threading.Tasks;

namespace Geode.Core
{
    /// <summary>
    /// Raising events whose data is <see cref="AsyncEventArgs"/>.
    /// </summary>
    public static class AsyncEventArgsExtensions
    {
        /// <summary>
        /// Runs the handlers, then waits for the work they registered with HandleAsync. Nothing
        /// happens when there is no handler.
        /// </summary>
        public static Task InvokeAsync<T>(this EventHandler<T> handler, object sender, T e) where T : AsyncEventArgs
        {
            if (handler == null)
            {
                return Task.CompletedTask;
            }

            handler(sender, e);
            return e.WhenHandled();
        }
    }
}
