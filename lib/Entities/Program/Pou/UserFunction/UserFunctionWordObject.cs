using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// A user function object holding a 16-bit word.
    /// </summary>
    [Serializable]
    public class UserFunctionWordObject : UserFunctionObject
    {
        /// <summary>Compiled type: 16-bit word.</summary>
        public override UserFunctionObjectCompiledType CompiledType
        {
            get { return UserFunctionObjectCompiledType.Word; }
        }
    }
}
