using System;
using System.Threading;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: waits, with a deadline, for work the view models start on other threads.
    /// </summary>
    public static class Poll
    {
        /// <summary>
        /// Checks <paramref name="condition"/> every 10 ms until it holds or the time is up.
        /// </summary>
        /// <returns>Whether it held in time.</returns>
        public static bool Until(Func<bool> condition, int timeoutMilliseconds = 5000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow >= deadline)
                {
                    return false;
                }

                Thread.Sleep(10);
            }

            return true;
        }
    }
}
