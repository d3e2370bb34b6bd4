namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// A memory object a function block uses, with what it uses it for.
    /// </summary>
    public interface IConsumedMemoryObjectDescription
    {
        /// <summary>
        /// Gets the memory object.
        /// </summary>
        BasePlcObject MemoryObject { get; }

        /// <summary>
        /// Gets the text that says what the block uses the object for.
        /// </summary>
        string UsageDetails { get; }
    }
}
