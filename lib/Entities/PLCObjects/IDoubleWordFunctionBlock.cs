namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// A block whose current value may be a double word instead of a word.
    /// </summary>
    public interface IDoubleWordFunctionBlock
    {
        /// <summary>
        /// Gets or sets whether the block counts in a double word.
        /// </summary>
        bool UseDoubleWord { get; set; }
    }
}
