/*
 * Adapts the application logger to the MVVM library's ILog by wrapping it.
 */
using SELVEREN.Common.Logging;
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    public static class LoggerExtensions
    {
        public static ILog ToMvvmLogger(this ILogger logger)
        {
            return new LogWrapper(logger);
        }
    }
}
