using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// An input of a user function block.
    /// </summary>
    [Serializable]
    public class UserDefineFunctionBlockInput : UserDefineFunctionBlockIo
    {
        /// <summary>Creates an unnamed input.</summary>
        public UserDefineFunctionBlockInput()
        {
        }

        /// <summary>Creates bit <paramref name="index"/> of <paramref name="userFunctionObject"/> named <paramref name="name"/>.</summary>
        public UserDefineFunctionBlockInput(UserFunctionObject userFunctionObject, string name, int index)
            : base(userFunctionObject, name, index)
        {
        }
    }
}
