using System.Collections.Generic;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of a kind of PLC object whose memory is allocated in the project: gives the allocation table.
    /// </summary>
    public abstract class ReportMemoryAllocation
    {
        /// <summary>
        /// Creates the data over the memory allocation of its kind of object (null when the kind has none).
        /// </summary>
        /// <param name="memoryAllocation">The memory allocation.</param>
        protected ReportMemoryAllocation(MemoryAllocationEntity memoryAllocation)
        {
            MemoryAllocation = memoryAllocation;
        }

        /// <summary>
        /// Gets the memory allocation of the objects.
        /// </summary>
        protected MemoryAllocationEntity MemoryAllocation { get; private set; }

        /// <summary>
        /// Gets the number of objects allocated.
        /// </summary>
        public abstract int Allocated { get; }

        /// <summary>
        /// Returns the allocation table: the number of objects allocated.
        /// </summary>
        public IEnumerable<KeyValueData> ToAlloc()
        {
            return new[] { new KeyValueData(LocalizationResources.Allocated, Allocated.ToString(CultureInfo.InvariantCulture)) };
        }
    }
}
