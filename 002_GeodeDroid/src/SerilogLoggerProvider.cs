/*
 * Logging for Android built on Serilog. The provider returns a new SerilogLogger for every request
 * and ignores the type or name. Each logger builds its own Serilog pipeline that writes to
 * geode_log.txt in the Log folder. The wrapper methods map Debug, Error, Fatal, Info and Warn onto
 * Serilog levels and turn null messages into empty text.
 */
using Geode.Core.IoC;
using SELVEREN.Common.Logging;
using Serilog;
using Serilog.Core;
using System;
using System.IO;
using ILogger = SELVEREN.Common.Logging.ILogger;

namespace Geode.Droid
{
    public class DroidLoggerProvider : ILoggerProvider
    {
        /// <summary>
        /// Each call builds a fresh file logger, so names and types do not separate output; every
        /// logger writes to the same path.
        /// </summary>
        public ILogger GetLogger(Type type)
        {
            return new SerilogLogger();
        }
        public ILogger GetLogger(string name)
        {
            return new SerilogLogger();
        }
        public Type GetLoggerType(Type requestingType)
        {
            return typeof(SerilogLogger);
        }
    }
    public class SerilogLogger : ILogger
    {
        private readonly Logger _logger;
        public SerilogLogger()
        {
            // LogsFolder already creates the folder; CreateDirectory does nothing when it exists.
            var logsFolder = DroidLocations.LogsFolder;
            Directory.CreateDirectory(logsFolder);
            var logFilePath = Path.Combine(logsFolder, DroidLocations.LogFileName);

            // Writes everything from Debug up. Each line holds a millisecond timestamp with zone
            // offset, the three-letter upper-case level, the message and any exception. Files roll
            // only by size: a new file starts at 5,000,000 bytes and at most two are kept, so
            // older output is deleted.
            _logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.File(logFilePath,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    rollingInterval: RollingInterval.Infinite,
                    rollOnFileSizeLimit: true,
                    fileSizeLimitBytes: 5000000,
                    retainedFileCountLimit: 2)
                .CreateLogger();
        }
        /// <summary>
        /// These flags are get-only and never assigned in this class, so each reads false.
        /// </summary>
        public bool IsDebugEnabled { get; }
        public bool IsErrorEnabled { get; }
        public bool IsFatalEnabled { get; }
        public bool IsInfoEnabled { get; }
        public bool IsWarnEnabled { get; }
        /// <summary>
        /// The message is logged as its ToString text; a null message is logged as an empty string.
        /// </summary>
        public void Debug(object message)
        {
            _logger.Debug((message?.ToString() ?? string.Empty));
        }
        /// <summary>
        /// The exception goes to Serilog separately and is printed after the message through the
        /// {Exception} part of the template.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            _logger.Debug(exception, (message?.ToString() ?? string.Empty));
        }
        /// <summary>
        /// With a format provider the text is built by string.Format before logging, so Serilog
        /// sees a plain message. For example, "{0} of {1}" with 3 and 5 logs "3 of 5".
        /// </summary>
        public void DebugFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters)
        {
            _logger.Debug(string.Format(formatProvider, messageFormat, messageParameters));
        }
        /// <summary>
        /// Without a provider, the format is passed to Serilog as a message template and the
        /// parameters fill its holes, so braces follow Serilog rules rather than string.Format
        /// rules.
        /// </summary>
        public void DebugFormatted(string messageFormat, params object[] messageParameters)
        {
            _logger.Debug(messageFormat, messageParameters);
        }
        /// <summary>
        /// Error, Fatal, Info and Warn repeat the Debug pattern of plain, exception and two
        /// formatted overloads.
        /// </summary>
        public void Error(object message)
        {
            _logger.Error((message?.ToString() ?? string.Empty));
        }
        public void Error(object message, Exception exception)
        {
            _logger.Error(exception, (message?.ToString() ?? string.Empty));
        }
        public void ErrorFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters)
        {
            _logger.Error(string.Format(formatProvider, messageFormat, messageParameters));
        }
        public void ErrorFormatted(string messageFormat, params object[] messageParameters)
        {
            _logger.Error(messageFormat, messageParameters);
        }
        public void Fatal(object message)
        {
            _logger.Fatal((message?.ToString() ?? string.Empty));
        }

        public void Fatal(object message, Exception exception)
        {
            _logger.Fatal(exception, (message?.ToString() ?? string.Empty));
        }

        public void FatalFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters)
        {
            _logger.Fatal(string.Format(formatProvider, messageFormat, messageParameters));
        }

        public void FatalFormatted(string messageFormat, params object[] messageParameters)
        {
            _logger.Fatal(messageFormat, messageParameters);
        }

        /// <summary>
        /// Info maps onto Serilog's Information level.
        /// </summary>
        public void Info(object message)
        {
            _logger.Information((message?.ToString() ?? string.Empty));
        }

        public void Info(object message, Exception exception)
        {
            _logger.Information(exception, (message?.ToString() ?? string.Empty));
        }

        public void InfoFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters)
        {
            _logger.Information(string.Format(formatProvider, messageFormat, messageParameters));
        }

        public void InfoFormatted(string messageFormat, params object[] messageParameters)
        {
            _logger.Information(messageFormat, messageParameters);
        }

        /// <summary>
        /// Warn maps onto Serilog's Warning level.
        /// </summary>
        public void Warn(object message)
        {
            _logger.Warning((message?.ToString() ?? string.Empty));
        }

        public void Warn(object message, Exception exception)
        {
            _logger.Warning(exception, (message?.ToString() ?? string.Empty));
        }

        public void WarnFormatted(IFormatProvider formatProvider, string messageFormat, params object[] messageParameters)
        {
            _logger.Warning(string.Format(formatProvider, messageFormat, messageParameters));
        }

        public void WarnFormatted(string messageFormat, params object[] messageParameters)
        {
            _logger.Warning(messageFormat, messageParameters);
        }
    }
}
