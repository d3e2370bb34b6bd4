using System;
using System.Linq.Expressions;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Checks of method arguments.
    /// </summary>
    public static class MethodsHelper
    {
        /// <summary>
        /// Throws an <see cref="ArgumentNullException"/> naming the first argument that is null.
        /// </summary>
        /// <param name="arguments">The arguments, each as <c>() =&gt; argument</c>.</param>
        public static void CheckArgument(params Expression<Func<object>>[] arguments)
        {
            foreach (var argument in arguments)
            {
                if (argument.Compile()() == null)
                {
                    throw new ArgumentNullException(NameOf(argument));
                }
            }
        }

        private static string NameOf(Expression<Func<object>> argument)
        {
            Expression body = argument.Body;
            var unary = body as UnaryExpression;
            if (unary != null)
            {
                body = unary.Operand;
            }
            var member = body as MemberExpression;
            return member != null ? member.Member.Name : body.ToString();
        }
    }
}
