// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common
{
    /// <summary>
    /// Reports how far a long-running piece of work has come, as done and total work units with an
    /// optional status text.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one progress report.
        /// </summary>
        /// <param name="currentWork">Work done so far.</param>
        /// <param name="totalWork">Whole work; 0 when unknown.</param>
        /// <param name="status">Optional status text.</param>
        public ProgressEventArgs(long currentWork, long totalWork, string status = null)
        {
            CurrentWork = currentWork;
            TotalWork = totalWork;
            Status = status;
        }

        /// <summary>
        /// Gets the work done so far.
        /// </summary>
        public long CurrentWork { get; }

        /// <summary>
        /// Gets the whole work.
        /// </summary>
        public long TotalWork { get; }

        /// <summary>
        /// Gets the status text, or null.
        /// </summary>
        public string Status { get; }

        /// <summary>
        /// Gets the share of the work done, from 0 to 100; 0 when the total is 0.
        /// </summary>
        public double ProgressPercent => TotalWork == 0 ? 0 : CurrentWork * 100.0 / TotalWork;
    }
}
