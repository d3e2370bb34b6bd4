using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// A user function object holding a 32-bit double word.
    /// </summary>
    [Serializable]
    public class UserFunctionDoubleObject : UserFunctionObject
    {
        /// <summary>Compiled type: 32-bit double word.</summary>
        public override UserFunctionObjectCompiledType CompiledType
        {
            get { return UserFunctionObjectCompiledType.DoubleWord; }
        }
    }
}
