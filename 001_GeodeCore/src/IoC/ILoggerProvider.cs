using System;
using SELVEREN.Common.Logging;

namespace Geode.Core.IoC
{
    /// <summary>
    /// Supplies the platform's loggers. MainModule asks it for the logger type of each component
    /// that takes an ILogger.
    /// </summary>
    public interface ILoggerProvider
    {
        /// <summary>
        /// Gets a logger for the requesting type.
        /// </summary>
        ILogger GetLogger(Type type);

        /// <summary>
        /// Gets a logger by name.
        /// </summary>
        ILogger GetLogger(string name);

        /// <summary>
        /// Gets the ILogger implementation the container creates for the requesting type.
        /// </summary>
        Type GetLoggerType(Type requestingType);
    }
}
