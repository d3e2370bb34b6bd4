using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// A user function object holding a 32-bit float.
    /// </summary>
    [Serializable]
    public class UserFunctionFloatObject : UserFunctionObject
    {
        /// <summary>Compiled type: 32-bit float.</summary>
        public override UserFunctionObjectCompiledType CompiledType
        {
            get { return UserFunctionObjectCompiledType.Float; }
        }
    }
}
