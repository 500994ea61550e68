// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
namespace SELVEREN.Common.Core.Properties
{
    /// <summary>
    /// The library's display texts.
    /// </summary>
    public static class Resource
    {
        /// <summary>
        /// Gets the text that marks the item in use, "Active".
        /// </summary>
        public static string Active => "Active";
    }
}
