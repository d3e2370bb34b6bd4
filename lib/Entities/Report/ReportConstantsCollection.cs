using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of one kind of constant of the project (words, double words or floats): its name, table rows
    /// and memory allocation.
    /// </summary>
    public class ReportConstantsCollection : ReportBasePlcObjectCollection
    {
        /// <summary>
        /// Creates the data of <paramref name="constants"/>; the kind of constant is the array's element type.
        /// </summary>
        /// <param name="usedOnly">Whether only used constants get a row.</param>
        /// <param name="memoryAllocation">The memory allocation of the constants.</param>
        /// <param name="constants">The constants of the project.</param>
        public ReportConstantsCollection(bool usedOnly, MemoryAllocationEntity memoryAllocation, object[] constants)
            : base(usedOnly, memoryAllocation, constants)
        {
            string kind = constants == null ? string.Empty : constants.GetType().GetElementType().Name;
            switch (kind)
            {
                case "ConstantDoubleWord":
                    Name = Business.Resources.LocalizationResources.ConstantDoubleWord;
                    break;
                case "ConstantFloat":
                    Name = Business.Resources.LocalizationResources.ConstantMemoryFloat;
                    break;
                default:
                    Name = Business.Resources.LocalizationResources.ConstantWord;
                    break;
            }
        }

        /// <summary>
        /// Gets the name of the kind of constant.
        /// </summary>
        public string Name { get; private set; }
    }
}
