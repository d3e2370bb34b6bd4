using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of the project's fb registers objects: their table rows and memory allocation.
    /// </summary>
    public class ReportFbRegistersCollection : ReportBasePlcObjectCollection
    {
        /// <summary>
        /// Creates the data of <paramref name="objects"/>.
        /// </summary>
        /// <param name="usedOnly">Whether only used objects get a row.</param>
        /// <param name="memoryAllocation">The memory allocation of the objects.</param>
        /// <param name="objects">The objects of the project.</param>
        public ReportFbRegistersCollection(bool usedOnly, MemoryAllocationEntity memoryAllocation, IEnumerable<object> objects)
            : base(usedOnly, memoryAllocation, objects)
        {
        }
    }
}
