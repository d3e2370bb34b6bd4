namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Kind of an element (pin or parameter) of a function block.
    /// </summary>
    public enum KindOfFunctionBlockElement
    {
        /// <summary>Boolean input pin.</summary>
        Input,

        /// <summary>Boolean output pin.</summary>
        Output,

        /// <summary>Parameter (word, double word or enumeration) of the block.</summary>
        Variable,

        /// <summary>Boolean parameter of the block.</summary>
        Bool
    }
}
