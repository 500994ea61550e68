// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;

namespace SELVEREN.Common
{
    /// <summary>
    /// Hands out instances of registered services.
    /// </summary>
    public interface IAppServiceProvider
    {
        /// <summary>
        /// Gets an instance of the given service type.
        /// </summary>
        /// <param name="type">The service type.</param>
        /// <returns>The instance.</returns>
        object Get(Type type);
    }
}
