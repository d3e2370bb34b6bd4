using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// A user function definition carried in a copy because pasted code uses it, with
    /// its rank so that definitions are pasted before the ones using them.
    /// </summary>
    [Serializable]
    public class NestedUdf
    {
        /// <summary>For the serializer.</summary>
        public NestedUdf()
        {
        }

        /// <summary>Carries <paramref name="userFunctionPou"/> at rank <paramref name="insertionOrder"/>.</summary>
        public NestedUdf(UserFunctionPou userFunctionPou, int insertionOrder)
        {
            UserFunctionPou = userFunctionPou;
            InsertionOrder = insertionOrder;
        }

        /// <summary>The definition.</summary>
        public UserFunctionPou UserFunctionPou { get; set; }

        /// <summary>Rank of the definition in the paste.</summary>
        public int InsertionOrder { get; set; }
    }
}
