using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// An output of a user function block.
    /// </summary>
    [Serializable]
    public class UserDefineFunctionBlockOutput : UserDefineFunctionBlockIo
    {
        /// <summary>Creates an unnamed output.</summary>
        public UserDefineFunctionBlockOutput()
        {
        }

        /// <summary>Creates bit <paramref name="index"/> of <paramref name="userFunctionObject"/> named <paramref name="name"/>.</summary>
        public UserDefineFunctionBlockOutput(UserFunctionObject userFunctionObject, string name, int index)
            : base(userFunctionObject, name, index)
        {
        }
    }
}
