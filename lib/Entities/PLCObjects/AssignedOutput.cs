using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// A candidate digital output (%Q) for a role of a block.
    /// </summary>
    public class AssignedOutput : AssignedIo
    {
        /// <summary>
        /// Creates a candidate output; <paramref name="sharedUsages"/> are the usages of other
        /// blocks that may stand on the same output.
        /// </summary>
        public AssignedOutput(string id, string address, string usageDescription, IEnumerable<string> sharedUsages, bool isDefault)
            : base(id, address, usageDescription, sharedUsages, isDefault)
        {
        }

        /// <summary>
        /// Creates a candidate output without usage (the "NotUsed" choice).
        /// </summary>
        public AssignedOutput(string id, string address, bool isAvailable, bool isDefault)
            : base(id, address, isAvailable, isDefault)
        {
        }

        /// <summary>
        /// Finds the output of the address among the device's outputs.
        /// </summary>
        protected override BasePlcObject FindIo(DeviceObject device)
        {
            return device.DigitalOutputs.FirstOrDefault(o => o.Address == Address);
        }
    }
}
