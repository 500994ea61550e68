using System;
using System.Linq;
using SELVEREN.Common;
using SELVEREN.Common.Logging;

namespace GARRINIX.Tests.Helpers
{
    /// <summary>
    /// Test helper: the <see cref="IAppServiceProvider"/> GnssReceiverHost creates receivers
    /// through. Each call builds a new instance with the widest public constructor, giving it the
    /// test logger for an <see cref="ILogger"/> and null for anything else (the receivers' socket
    /// provider, which only NTRIP uses).
    /// </summary>
    public class TestServiceProvider : IAppServiceProvider
    {
        public object Get(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters()
                .Select(p => p.ParameterType == typeof(ILogger) ? NullLogger.Instance : null)
                .ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
