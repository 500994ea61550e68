/*
 * Lets code written against Mvvm.Core's ILog log through an application ILogger. The wrapper keeps
 * no state beyond that logger, so its level checks and its output follow the wrapped logger
 * exactly.
 */
using System;
using SELVEREN.Common.Logging;
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// Mvvm.Core's ILog over the application logger: every call goes to the wrapped ILogger.
    /// </summary>
    public class LogWrapper : ILog
    {
        /// <summary>
        /// Set once by the constructor, stored as given, and read by every member.
        /// </summary>
        private readonly ILogger _logger;

        public LogWrapper(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Each level flag is read from the wrapped logger on every access and never cached, so a
        /// level changed there shows up here at once.
        /// </summary>
        public bool IsDebugEnabled => _logger.IsDebugEnabled;

        public bool IsErrorEnabled => _logger.IsErrorEnabled;

        public bool IsFatalEnabled => _logger.IsFatalEnabled;

        public bool IsInfoEnabled => _logger.IsInfoEnabled;

        public bool IsWarnEnabled => _logger.IsWarnEnabled;

        public void Debug(object message) => _logger.Debug(message);

        /// <summary>
        /// The exception is passed on as its own argument, and the wrapped logger decides how to
        /// render it.
        /// </summary>
        public void Debug(object message, Exception exception) => _logger.Debug(message, exception);

        /// <summary>
        /// The format provider and the arguments go through unchanged, so the caller's provider
        /// decides culture-specific formatting as the wrapped logger applies it.
        /// </summary>
        public void DebugFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) =>
            _logger.DebugFormatted(formatProvider, messageFormat, messageParameters);

        /// <summary>
        /// messageParameters is already an object[], so C# passes it on as the params array itself
        /// instead of wrapping it. The wrapped logger therefore sees the argument count the caller
        /// gave; e.g. DebugFormatted("{0} of {1}", 3, 5) arrives as two arguments.
        /// </summary>
        public void DebugFormatted(string messageFormat, params object[] messageParameters) =>
            _logger.DebugFormatted(messageFormat, messageParameters);

        public void Error(object message) => _logger.Error(message);

        public void Error(object message, Exception exception) => _logger.Error(message, exception);

        public void ErrorFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) =>
            _logger.ErrorFormatted(formatProvider, messageFormat, messageParameters);

        public void ErrorFormatted(string messageFormat, params object[] messageParameters) =>
            _logger.ErrorFormatted(messageFormat, messageParameters);

        public void Fatal(object message) => _logger.Fatal(message);

        public void Fatal(object message, Exception exception) => _logger.Fatal(message, exception);

        public void FatalFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) =>
            _logger.FatalFormatted(formatProvider, messageFormat, messageParameters);

        public void FatalFormatted(string messageFormat, params object[] messageParameters) =>
            _logger.FatalFormatted(messageFormat, messageParameters);

        public void Info(object message) => _logger.Info(message);

        public void Info(object message, Exception exception) => _logger.Info(message, exception);

        public void InfoFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) =>
            _logger.InfoFormatted(formatProvider, messageFormat, messageParameters);

        public void InfoFormatted(string messageFormat, params object[] messageParameters) =>
            _logger.InfoFormatted(messageFormat, messageParameters);

        public void Warn(object message) => _logger.Warn(message);

        public void Warn(object message, Exception exception) => _logger.Warn(message, exception);

        public void WarnFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) =>
            _logger.WarnFormatted(formatProvider, messageFormat, messageParameters);

        public void WarnFormatted(string messageFormat, params object[] messageParameters) =>
            _logger.WarnFormatted(messageFormat, messageParameters);
    }
}
