// Stand-in for Prism 4's PropertySupport (Microsoft.Practices.Prism.ViewModel), which NuGet doesn't serve:
// reads the name of a property from a lambda that returns it.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.Prism.ViewModel
{
    /// <summary>
    /// Helpers for property names.
    /// </summary>
    public static class PropertySupport
    {
        /// <summary>
        /// Returns the name of the property that <paramref name="propertyExpression"/> reads (<c>() => Name</c>).
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null || !(memberExpression.Member is PropertyInfo))
            {
                throw new ArgumentException("The expression does not read a property.", "propertyExpression");
            }

            return memberExpression.Member.Name;
        }
    }
}
