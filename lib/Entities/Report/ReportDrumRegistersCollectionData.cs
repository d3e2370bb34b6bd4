using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of the project's drum registers objects: their table rows and memory allocation.
    /// </summary>
    public class ReportDrumRegistersCollectionData : ReportBasePlcObjectCollection
    {
        /// <summary>
        /// Creates the data of <paramref name="objects"/>.
        /// </summary>
        /// <param name="usedOnly">Whether only used objects get a row.</param>
        /// <param name="memoryAllocation">The memory allocation of the objects.</param>
        /// <param name="objects">The objects of the project.</param>
        public ReportDrumRegistersCollectionData(bool usedOnly, MemoryAllocationEntity memoryAllocation, IEnumerable<object> objects)
            : base(usedOnly, memoryAllocation, objects)
        {
        }

        /// <summary>
        /// Gets the drums of the project, each with its step table.
        /// </summary>
        public IEnumerable<ReportDrum> Drums
        {
            get { return Objects.Select(o => new ReportDrum(o)).ToList(); }
        }
    }
}
