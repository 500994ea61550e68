/*
 * Gives tests an ILogger that reports every level as disabled and discards every call, so code
 * under test can log without output or side effects.
 */
using System;
using SELVEREN.Common.Logging;

namespace GARRINIX.Tests.Helpers
{
    /// <summary>
    /// Test helper: an <see cref="ILogger"/> that drops every message.
    /// </summary>
    public class NullLogger : ILogger
    {
        /// <summary>
        /// Holds no state, so one shared instance serves every test.
        /// </summary>
        public static readonly NullLogger Instance = new NullLogger();

        /// <summary>
        /// All false, so callers that check a level before building a message skip that work.
        /// </summary>
        public bool IsDebugEnabled => false;
        public bool IsErrorEnabled => false;
        public bool IsFatalEnabled => false;
        public bool IsInfoEnabled => false;
        public bool IsWarnEnabled => false;

        /// <summary>
        /// The bodies are empty and nothing is recorded, so tests can't assert on logged messages
        /// through this class.
        /// </summary>
        public void Debug(object message) { }
        public void Debug(object message, Exception exception) { }
        /// <summary>
        /// Arguments are discarded without formatting, so a format string that doesn't match its
        /// arguments never throws here.
        /// </summary>
        public void DebugFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { }
        public void DebugFormatted(string messageFormat, params object[] messageParameters) { }
        public void Error(object message) { }
        public void Error(object message, Exception exception) { }
        public void ErrorFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { }
        public void ErrorFormatted(string messageFormat, params object[] messageParameters) { }
        public void Fatal(object message) { }
        public void Fatal(object message, Exception exception) { }
        public void FatalFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { }
        public void FatalFormatted(string messageFormat, params object[] messageParameters) { }
        public void Info(object message) { }
        public void Info(object message, Exception exception) { }
        public void InfoFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { }
        public void InfoFormatted(string messageFormat, params object[] messageParameters) { }
        public void Warn(object message) { }
        public void Warn(object message, Exception exception) { }
        public void WarnFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { }
        public void WarnFormatted(string messageFormat, params object[] messageParameters) { }
    }
}
