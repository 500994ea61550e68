// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common.Units
{
    /// <summary>
    /// What a unit measures; only units of the same quantity convert into each other.
    /// </summary>
    internal enum UnitQuantity
    {
        None,
        Length,
        Speed,
        Angle
    }
}
