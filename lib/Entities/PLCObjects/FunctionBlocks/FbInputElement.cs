using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Boolean input pin of a function block.
    /// </summary>
    [Serializable]
    public class FbInputElement : FbElementBase, IFunctionBlockInputElement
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

        /// <summary>
        /// Gets or sets a value indicating whether the input is the block's entry point.
        /// </summary>
        public bool IsEntryPoint { get; set; }
    }
}
