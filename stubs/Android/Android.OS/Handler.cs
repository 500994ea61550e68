// Part of the plain stand-in for Android, which can't be had here: posts work to a looper's thread.
using System;
using System.Threading.Tasks;

namespace Android.OS
{
    /// <summary>
    /// Posts actions to the queue of a <see cref="Looper"/>.
    /// </summary>
    public class Handler
    {
        private readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        /// <summary>
        /// Queues the action; false when the looper has quit.
        /// </summary>
        public bool Post(Action action) => _looper.Enqueue(action);

        /// <summary>
        /// Queues the action after the delay.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => Post(action));
            return true;
        }
    }
}
