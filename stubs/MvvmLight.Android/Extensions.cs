// Part of the stand-in for MvvmLight's Android data bindings (their package build needs Mono.Android): the
// SetBinding extension that views call.
using System;
using System.Linq.Expressions;

namespace GalaSoft.MvvmLight.Helpers
{
    public static class Extensions
    {
        /// <summary>
        /// Binds the target property to the source property; both are named by expressions such as
        /// <c>() => ViewModel.Name</c> or <c>() => NameView.Text</c>.
        /// </summary>
        /// <param name="owner">The object that sets the binding; the expressions name its members themselves.</param>
        /// <param name="sourcePropertyExpression">The source property.</param>
        /// <param name="targetPropertyExpression">The target property.</param>
        /// <param name="mode">How the values flow.</param>
        /// <returns>The binding, which lasts until it is detached.</returns>
        public static Binding<TSource, TTarget> SetBinding<TSource, TTarget>(
            this object owner,
            Expression<Func<TSource>> sourcePropertyExpression,
            Expression<Func<TTarget>> targetPropertyExpression,
            BindingMode mode = BindingMode.Default)
        {
            return new Binding<TSource, TTarget>(sourcePropertyExpression, targetPropertyExpression, mode);
        }
    }
}
