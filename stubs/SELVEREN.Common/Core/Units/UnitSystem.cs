// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common.Core.Units
{
    /// <summary>
    /// The system of units values are shown in. English is another name for Imperial.
    /// </summary>
    public enum UnitSystem
    {
        /// <summary>
        /// Metres, kilometres and so on.
        /// </summary>
        Metric,

        /// <summary>
        /// Feet, miles and so on.
        /// </summary>
        Imperial,

        /// <summary>
        /// The same as Imperial.
        /// </summary>
        English = Imperial
    }
}
