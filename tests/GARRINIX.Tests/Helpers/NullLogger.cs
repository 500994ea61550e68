using System;
using SELVEREN.Common.Logging;

namespace GARRINIX.Tests.Helpers
{
    /// <summary>
    /// Test helper: an <see cref="ILogger"/> that drops every message.
    /// </summary>
    public class NullLogger : ILogger
    {
        public static readonly NullLogger Instance = new NullLogger();

        public bool IsDebugEnabled => false;
        public bool IsErrorEnabled => false;
        public bool IsFatalEnabled => false;
        public bool IsInfoEnabled => false;
        public bool IsWarnEnabled => false;

        public void Debug(object message) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Debug "+message); }
        public void Debug(object message, Exception exception) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Debug "+message); }
        public void DebugFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" DebugFormatted "+string.Format(messageFormat, messageParameters)); }
        public void DebugFormatted(string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" DebugFormatted "+string.Format(messageFormat, messageParameters)); }
        public void Error(object message) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Error "+message); }
        public void Error(object message, Exception exception) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Error "+message); }
        public void ErrorFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" ErrorFormatted "+string.Format(messageFormat, messageParameters)); }
        public void ErrorFormatted(string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" ErrorFormatted "+string.Format(messageFormat, messageParameters)); }
        public void Fatal(object message) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Fatal "+message); }
        public void Fatal(object message, Exception exception) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Fatal "+message); }
        public void FatalFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" FatalFormatted "+string.Format(messageFormat, messageParameters)); }
        public void FatalFormatted(string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" FatalFormatted "+string.Format(messageFormat, messageParameters)); }
        public void Info(object message) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Info "+message); }
        public void Info(object message, Exception exception) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Info "+message); }
        public void InfoFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" InfoFormatted "+string.Format(messageFormat, messageParameters)); }
        public void InfoFormatted(string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" InfoFormatted "+string.Format(messageFormat, messageParameters)); }
        public void Warn(object message) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Warn "+message); }
        public void Warn(object message, Exception exception) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" Warn "+message); }
        public void WarnFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" WarnFormatted "+string.Format(messageFormat, messageParameters)); }
        public void WarnFormatted(string messageFormat, params object[] messageParameters) { System.Console.WriteLine(System.DateTime.Now.ToString("ss.fff")+" T"+System.Environment.CurrentManagedThreadId+" WarnFormatted "+string.Format(messageFormat, messageParameters)); }
    }
}
