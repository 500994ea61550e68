using System;

namespace Mvvm.Core
{
    /// <inherit>IDisposable</inherit>
    public interface IAppServiceRegistrar : IAppServiceContainer
    {
        /// <summary>
        /// Provide a type to inject when requested
        /// </summary>
        /// <typeparam name="TService">the type to request</typeparam>
        /// <typeparam name="TImplementation">the type to inject</typeparam>
        /// <param name="singleton">if <code>true</code> creates only one instance of the implementation</param>
        void Register<TService, TImplementation>(bool singleton = false)
            where TService : class
            where TImplementation : class, TService;

        /// <summary>
        /// Provide an instance of a type
        /// </summary>
        /// <typeparam name="TService">the type to create</typeparam>
        /// <param name="instanceCreator">the delegate used to create an instance of the type</param>
        /// <param name="singleton">if <code>true</code> creates only a single instance of the implementation</param>
        void Register<TService>(Func<TService> instanceCreator, bool singleton = false) where TService : class;
    }
}
