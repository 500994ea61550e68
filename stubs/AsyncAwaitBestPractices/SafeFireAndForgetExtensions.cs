// Replacement for the AsyncAwaitBestPractices NuGet package, which no registry serves here. Only
// the members the project calls: SafeFireAndForget on a task, Initialize and
// SetDefaultExceptionHandling.
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace AsyncAwaitBestPractices
{
    /// <summary>
    /// Starts tasks without awaiting them while still handling their exceptions.
    /// </summary>
    public static class SafeFireAndForgetExtensions
    {
        private static Action<Exception> _onException;
        private static bool _shouldAlwaysRethrowException;

        /// <summary>
        /// Lets the task run on without awaiting it. When it fails, the exception goes to the
        /// default handler (SetDefaultExceptionHandling) and then to onException. With neither
        /// handler, or when Initialize asked for it, the exception is rethrown.
        /// </summary>
        /// <param name="task">The task to leave running.</param>
        /// <param name="onException">Called with the exception when the task fails; may be null.</param>
        public static async void SafeFireAndForget(this Task task, Action<Exception> onException = null)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception exception) when (_onException != null || onException != null)
            {
                _onException?.Invoke(exception);
                onException?.Invoke(exception);

                if (_shouldAlwaysRethrowException)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
            }
        }

        /// <summary>
        /// Sets whether handled exceptions are still rethrown after the handlers ran.
        /// </summary>
        /// <param name="shouldAlwaysRethrowException">True to rethrow every exception.</param>
        public static void Initialize(bool shouldAlwaysRethrowException = false)
        {
            _shouldAlwaysRethrowException = shouldAlwaysRethrowException;
        }

        /// <summary>
        /// Sets the handler every failed task's exception goes to, before its own onException.
        /// </summary>
        /// <param name="onException">The default handler.</param>
        public static void SetDefaultExceptionHandling(Action<Exception> onException)
        {
            _onException = onException;
        }
    }
}
