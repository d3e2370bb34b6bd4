using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Boolean input pin of a function block.
    /// </summary>
    [Serializable]
    public class FbInputElement : FbElementBase
    {
        /// <summary>
        /// Creates an unnamed input (for serialization).
        /// </summary>
        public FbInputElement()
        {
            KindOf = KindOfFunctionBlockElement.Input;
        }

        /// <summary>
        /// Creates the input <paramref name="visibleName"/> held by the block property <paramref name="id"/>.
        /// </summary>
        public FbInputElement(string id, string visibleName)
            : base(id, visibleName, KindOfFunctionBlockElement.Input)
        {
        }
    }
}
