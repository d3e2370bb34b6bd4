namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// A function block that counts on a word or on a double word.
    /// </summary>
    public interface IDoubleWordFunctionBlock
    {
        /// <summary>
        /// Gets or sets whether the block uses double words.
        /// </summary>
        bool UseDoubleWord { get; set; }
    }
}
