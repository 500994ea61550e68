using System;
using System.Threading;

namespace GARRINIX.Tests.Helpers
{
    /// <summary>
    /// Test helper: waits, with a deadline, for work started on other threads.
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
