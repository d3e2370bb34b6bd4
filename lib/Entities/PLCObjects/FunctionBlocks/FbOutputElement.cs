using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Boolean output pin of a function block; its monitored value is read through "Value".
    /// </summary>
    [Serializable]
    public class FbOutputElement : FbElementBase
    {
        /// <summary>
        /// Creates an unnamed output (for serialization).
        /// </summary>
        public FbOutputElement()
        {
            KindOf = KindOfFunctionBlockElement.Output;
        }

        /// <summary>
        /// Creates the output <paramref name="visibleName"/> held by the block property <paramref name="id"/>.
        /// </summary>
        public FbOutputElement(string id, string visibleName)
            : base(id, visibleName, KindOfFunctionBlockElement.Output)
        {
        }

        /// <summary>
        /// Gets the monitored state of the output.
        /// </summary>
        public bool Value
        {
            get { return RuntimeValue is bool && (bool)RuntimeValue; }
        }
    }
}
