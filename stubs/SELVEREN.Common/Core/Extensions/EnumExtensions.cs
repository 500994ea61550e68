// Part of the replacement for the maker's SELVEREN.Common library, which can't be had (not in the
// repository, and no registry serves it). Written from its callers in the project parts.
using System;
using System.ComponentModel;
using System.Reflection;

namespace SELVEREN.Common.Core.Extensions
{
    /// <summary>
    /// Extension methods for enum values.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Gets the text of the value's [Description] attribute, or the value's name when it has none.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>The description of the value.</returns>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
