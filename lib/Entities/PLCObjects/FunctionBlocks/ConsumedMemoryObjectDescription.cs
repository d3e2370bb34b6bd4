namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// A memory object a function block uses, with what it uses it for.
    /// </summary>
    public class ConsumedMemoryObjectDescription : IConsumedMemoryObjectDescription
    {
        /// <summary>
        /// Creates the description of one used memory object.
        /// </summary>
        public ConsumedMemoryObjectDescription(BasePlcObject memoryObject, string usageDetails)
        {
            MemoryObject = memoryObject;
            UsageDetails = usageDetails;
        }

        /// <summary>
        /// Gets the memory object.
        /// </summary>
        public BasePlcObject MemoryObject { get; private set; }

        /// <summary>
        /// Gets the text that says what the block uses the object for.
        /// </summary>
        public string UsageDetails { get; private set; }
    }
}
