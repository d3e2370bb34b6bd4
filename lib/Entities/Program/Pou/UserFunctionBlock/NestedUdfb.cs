using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// A user function block definition carried in a copy because pasted code uses it, with
    /// its rank so that definitions are pasted before the ones using them.
    /// </summary>
    [Serializable]
    public class NestedUdfb
    {
        /// <summary>For the serializer.</summary>
        public NestedUdfb()
        {
        }

        /// <summary>Carries <paramref name="userFunctionBlockPou"/> at rank <paramref name="insertionOrder"/>.</summary>
        public NestedUdfb(UserFunctionBlockPou userFunctionBlockPou, int insertionOrder)
        {
            UserFunctionBlockPou = userFunctionBlockPou;
            InsertionOrder = insertionOrder;
        }

        /// <summary>The definition.</summary>
        public UserFunctionBlockPou UserFunctionBlockPou { get; set; }

        /// <summary>Rank of the definition in the paste.</summary>
        public int InsertionOrder { get; set; }
    }
}
