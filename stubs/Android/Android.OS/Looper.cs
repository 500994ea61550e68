// Part of the plain stand-in for Android, which can't be had here: the main thread's message loop. Android runs
// every lifecycle callback, broadcast and service connection on one main thread, one message at a time; so does
// this Looper. A program that plays the launcher (example/, the tests) makes its own thread the main one with
// PrepareMainLooper and Loop; otherwise the main thread is started on first use.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// A thread's message queue, run in order by <see cref="Loop"/>.
    /// </summary>
    public sealed class Looper
    {
        private static readonly object MainLock = new object();
        private static Looper _mainLooper;

        [ThreadStatic]
        private static Looper _myLooper;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        private Looper(System.Threading.Thread thread)
        {
            Thread = thread;
        }

        /// <summary>
        /// Gets the main thread's looper, starting a main thread for it when no program prepared one.
        /// </summary>
        public static Looper MainLooper
        {
            get
            {
                lock (MainLock)
                {
                    if (_mainLooper == null)
                    {
                        var thread = new System.Threading.Thread(() =>
                        {
                            _myLooper = _mainLooper;
                            Loop();
                        }) { IsBackground = true, Name = "main" };
                        _mainLooper = new Looper(thread);
                        thread.Start();
                    }

                    return _mainLooper;
                }
            }
        }

        /// <summary>
        /// Gets the thread the looper runs on.
        /// </summary>
        public System.Threading.Thread Thread { get; }

        /// <summary>
        /// Gets whether the calling thread is this looper's thread.
        /// </summary>
        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == Thread;

        /// <summary>
        /// Gets the calling thread's looper, or null.
        /// </summary>
        public static Looper MyLooper() => _myLooper;

        /// <summary>
        /// Makes the calling thread the main thread; as on Android, only once.
        /// </summary>
        public static void PrepareMainLooper()
        {
            lock (MainLock)
            {
                if (_mainLooper != null)
                {
                    throw new InvalidOperationException("The main Looper has already been prepared.");
                }

                _myLooper = _mainLooper = new Looper(System.Threading.Thread.CurrentThread);
            }
        }

        /// <summary>
        /// Runs the calling thread's messages until <see cref="Quit"/>, with a synchronization context that
        /// brings awaits back to this thread, as on Android's main thread.
        /// </summary>
        public static void Loop()
        {
            var looper = _myLooper ?? throw new InvalidOperationException("No Looper; Looper.prepare() wasn't called on this thread.");
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(looper));
            foreach (var message in looper._queue.GetConsumingEnumerable())
            {
                message();
            }
        }

        /// <summary>
        /// Ends <see cref="Loop"/> once the messages already queued have run.
        /// </summary>
        public void Quit()
        {
            _queue.CompleteAdding();
        }

        internal bool Enqueue(Action message)
        {
            return _queue.TryAdd(message);
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    _looper.Enqueue(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
