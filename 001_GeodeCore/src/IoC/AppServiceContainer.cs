using System;
using Mvvm.Core;
using SELVEREN.Common;
using SimpleInjector;

namespace Geode.Core.IoC
{
    /// <summary>
    /// Serves the SimpleInjector container that MainModule builds as Mvvm.Core's registrar and
    /// container and as SELVEREN.Common's service provider (GnssReceiverHost creates receivers
    /// through it). Registrations are only accepted before the first Get.
    /// </summary>
    public class AppServiceContainer : IAppServiceRegistrar, IAppServiceProvider
    {
        private readonly Container _container;

        public AppServiceContainer(Container container)
        {
            _container = container;
        }

        public T Get<T>() where T : class
        {
            return _container.GetInstance<T>();
        }

        public object Get(Type type)
        {
            return _container.GetInstance(type);
        }

        public void Register<TService, TImplementation>(bool singleton = false)
            where TService : class
            where TImplementation : class, TService
        {
            _container.Register<TService, TImplementation>(ToLifestyle(singleton));
        }

        public void Register<TService>(Func<TService> instanceCreator, bool singleton = false) where TService : class
        {
            _container.Register(instanceCreator, ToLifestyle(singleton));
        }

        public void Dispose()
        {
            _container.Dispose();
        }

        private static Lifestyle ToLifestyle(bool singleton)
        {
            return singleton ? Lifestyle.Singleton : Lifestyle.Transient;
        }
    }
}
