using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of the project's fb schedule blocks objects: their table rows and memory allocation.
    /// </summary>
    public class ReportFbScheduleBlocksCollection : ReportBasePlcObjectCollection
    {
        /// <summary>
        /// Creates the data of <paramref name="objects"/>.
        /// </summary>
        /// <param name="usedOnly">Whether only used objects get a row.</param>
        /// <param name="memoryAllocation">The memory allocation of the objects.</param>
        /// <param name="objects">The objects of the project.</param>
        public ReportFbScheduleBlocksCollection(bool usedOnly, MemoryAllocationEntity memoryAllocation, IEnumerable<object> objects)
            : base(usedOnly, memoryAllocation, objects)
        {
        }

        /// <summary>
        /// Creates the row of one block.
        /// </summary>
        protected override ReportPlcObjectData CreateRow(object plcObject)
        {
            return new ReportFbScheduleBlock(plcObject);
        }

        /// <summary>
        /// Gets the rows of the configured schedule blocks.
        /// </summary>
        public IEnumerable<ReportFbScheduleBlock> ConfiguredSchedules
        {
            get { return ToValues().Cast<ReportFbScheduleBlock>().Where(s => s.Configured).ToList(); }
        }
    }
}
