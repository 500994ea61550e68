using System;
using System.Linq;

namespace Mvvm.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the service container the view model locator and the toast panel ask for
    /// services. It serves the log and the view host, and builds any other type through its first
    /// public constructor, resolving the parameters the same way.
    /// </summary>
    public class ServiceContainer : IAppServiceContainer
    {
        private readonly ILog _log = new NullLog();

        /// <summary>
        /// The navigation host handed out for <see cref="IViewNavigation"/>.
        /// </summary>
        public IViewNavigation ViewHost { get; set; }

        public T Get<T>() where T : class
        {
            return (T) Get(typeof(T));
        }

        public object Get(Type type)
        {
            if (type == typeof(ILog))
            {
                return _log;
            }
            if (type == typeof(IViewNavigation))
            {
                return ViewHost;
            }

            var constructor = type.GetConstructors()[0];
            return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }

        public void Dispose()
        {
        }
    }
}
