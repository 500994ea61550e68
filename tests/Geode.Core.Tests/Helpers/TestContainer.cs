using System;
using System.Collections.Generic;
using System.Linq;
using Mvvm.Core;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the service container the view model locator resolves view models through, in
    /// place of the app's (MainModule's). It hands out the instances registered with it; any other
    /// concrete type is built through its widest public constructor, its parameters resolved the
    /// same way; an interface nobody registered resolves to null.
    /// </summary>
    public class TestContainer : IAppServiceContainer
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _registrations = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// Registers one instance for <typeparamref name="T"/>.
        /// </summary>
        public void Register<T>(T instance)
        {
            lock (_lock)
            {
                _registrations[typeof(T)] = () => instance;
            }
        }

        /// <summary>
        /// Registers <typeparamref name="T"/> as a single instance, built on first use.
        /// </summary>
        public void RegisterSingle<T>() where T : class
        {
            var instance = new Lazy<object>(() => Create(typeof(T)));
            lock (_lock)
            {
                _registrations[typeof(T)] = () => instance.Value;
            }
        }

        public T Get<T>() where T : class
        {
            return (T) Get(typeof(T));
        }

        public object Get(Type type)
        {
            Func<object> registration;
            lock (_lock)
            {
                _registrations.TryGetValue(type, out registration);
            }

            if (registration != null)
            {
                return registration();
            }

            return type.IsInterface || type.IsAbstract || type.IsValueType || type == typeof(string) ? null : Create(type);
        }

        public void Dispose()
        {
        }

        private object Create(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : Get(p.ParameterType)).ToArray());
        }
    }
}
