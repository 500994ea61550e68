// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common.Logging
{
    /// <summary>
    /// Logging contract. Each level has a plain message form, a form with an exception, and
    /// Formatted forms that take a composite format string with its arguments.
    /// </summary>
    public interface ILogger
    {
        bool IsDebugEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }

        void Debug(object message);
        void Debug(object message, Exception exception);
        void DebugFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);
        void DebugFormatted(string messageFormat, params object[] messageParameters);

        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);
        void ErrorFormatted(string messageFormat, params object[] messageParameters);

        void Fatal(object message);
        void Fatal(object message, Exception exception);
        void FatalFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);
        void FatalFormatted(string messageFormat, params object[] messageParameters);

        void Info(object message);
        void Info(object message, Exception exception);
        void InfoFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);
        void InfoFormatted(string messageFormat, params object[] messageParameters);

        void Warn(object message);
        void Warn(object message, Exception exception);
        void WarnFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters);
        void WarnFormatted(string messageFormat, params object[] messageParameters);
    }
}
