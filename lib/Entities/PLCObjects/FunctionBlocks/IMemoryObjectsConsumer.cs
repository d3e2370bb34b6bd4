using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// A function block that reads or writes memory objects (%MW …) given by its configuration.
    /// </summary>
    public interface IMemoryObjectsConsumer
    {
        /// <summary>
        /// Gets the memory objects the configuration uses.
        /// </summary>
        IEnumerable<IConsumedMemoryObjectDescription> UsedMemoryObjects { get; }

        /// <summary>
        /// Removes the usage the block recorded on its memory objects.
        /// </summary>
        void CleanMemoryObjectsUsage();

        /// <summary>
        /// Records the block's usage on the memory objects its configuration names.
        /// </summary>
        void UpdateMemoryObjectsUsage();
    }
}
