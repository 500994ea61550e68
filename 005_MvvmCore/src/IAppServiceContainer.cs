using System;

namespace Mvvm.Core
{
    /// <summary>
    /// Service lookup contract; disposing the container is part of its lifetime.
    /// </summary>
    public interface IAppServiceContainer : IDisposable
    {
        /// <summary>
        /// Gets an instance of requested type
        /// </summary>
        /// <typeparam name="T">The requested type</typeparam>
        /// <returns>An implementation of the type</returns>
        T Get<T>() where T : class;

        /// <summary>
        /// Gets a dynamically loaded instance of a requested type
        /// </summary>
        /// <param name="type"><see cref="Type"/> the caller would like the container to create</param>
        /// <returns>An implementation of the type</returns>
        object Get(Type type);
    }
}
