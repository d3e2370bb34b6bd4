using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// A call of a user function: the function and how many values the call passes to it and
    /// gets back.
    /// </summary>
    public class UserFunctionCall
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserFunctionCall"/> class.
        /// </summary>
        public UserFunctionCall(UserFunctionPou userFunctionPou)
        {
            UserFunctionPou = userFunctionPou;
        }

        /// <summary>
        /// Gets the called function.
        /// </summary>
        public UserFunctionPou UserFunctionPou { get; private set; }

        /// <summary>
        /// Gets the number of parameters the call passes.
        /// </summary>
        public int ParametersCount
        {
            get { return UserFunctionPou == null || UserFunctionPou.Parameters == null ? 0 : UserFunctionPou.Parameters.Count(); }
        }

        /// <summary>
        /// Gets the number of values the call gets back (one when the function has a return value).
        /// </summary>
        public int ReturnValueCount
        {
            get { return UserFunctionPou != null && UserFunctionPou.ReturnValue != null ? 1 : 0; }
        }
    }
}
