namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// An input pin of a function block.
    /// </summary>
    public interface IFunctionBlockInputElement : IFunctionBlockElement
    {
        /// <summary>
        /// Gets a value indicating whether the input is the block's entry point: the one that the rung
        /// must connect.
        /// </summary>
        bool IsEntryPoint { get; }
    }
}
