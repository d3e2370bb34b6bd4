using System;
using System.Linq.Expressions;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions
{
    /// <summary>
    /// Reads the names of the members of <typeparamref name="T"/> from lambda expressions, so that
    /// messages and change notifications name members without literal strings.
    /// </summary>
    /// <typeparam name="T">The type whose members are named.</typeparam>
    public static class StructHelper<T>
    {
        /// <summary>
        /// Gets the name of the method called in <paramref name="call"/> (<c>c =&gt; c.Method()</c>).
        /// </summary>
        /// <param name="call">The call of the method.</param>
        /// <returns>The method's name.</returns>
        public static string GetMethodName(Expression<Action<T>> call)
        {
            var method = call.Body as MethodCallExpression;
            if (method == null)
                throw new ArgumentException("The expression is not a method call.", "call");
            return method.Method.Name;
        }

        /// <summary>
        /// Gets the name of the property read in <paramref name="property"/> (<c>e =&gt; e.Property</c>).
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="property">The read of the property.</param>
        /// <returns>The property's name.</returns>
        public static string GetPropertyName<TProperty>(Expression<Func<T, TProperty>> property)
        {
            var member = property.Body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression is not a property read.", "property");
            return member.Member.Name;
        }
    }
}
