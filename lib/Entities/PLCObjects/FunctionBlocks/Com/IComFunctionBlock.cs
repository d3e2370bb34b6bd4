namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com
{
    /// <summary>
    /// A communication function block (read, write, send and receive over a link).
    /// </summary>
    public interface IComFunctionBlock
    {
        /// <summary>
        /// Gets the address of the block.
        /// </summary>
        string Address { get; }
    }
}
