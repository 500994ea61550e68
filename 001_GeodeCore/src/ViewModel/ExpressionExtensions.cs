using System;
using System.Linq.Expressions;

namespace Geode.Core.ViewModel
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The name of the property a lambda such as <c>() => Name</c> reads.
        /// </summary>
        public static string GetPropertyName<T>(this Expression<Func<T>> expression)
        {
            return ((MemberExpression)expression.Body).Member.Name;
        }
    }
}
