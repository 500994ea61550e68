// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;
using System.Threading.Tasks;

namespace SELVEREN.Common.Logging
{
    /// <summary>
    /// Extension methods for starting a task without awaiting it.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run on without waiting for it, and observes its end so that a failure is
        /// logged instead of going unobserved. Without a logger the failure goes to the debug
        /// output.
        /// </summary>
        /// <param name="task">The task to leave running.</param>
        /// <param name="logger">Where a failure is logged; may be null.</param>
        /// <param name="continueOnCapturedContext">Whether the observation resumes on the
        /// captured synchronization context.</param>
        public static async void DoNotAwait(this Task task, ILogger logger = null, bool continueOnCapturedContext = false)
        {
            try
            {
                await task.ConfigureAwait(continueOnCapturedContext);
            }
            catch (Exception exception)
            {
                if (logger != null)
                {
                    logger.Error("Task that was not awaited failed", exception);
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine($"Task that was not awaited failed: {exception}");
                }
            }
        }
    }
}
