using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// A candidate digital input (%I) for a role of a block.
    /// </summary>
    public class AssignedInput : AssignedIo
    {
        /// <summary>
        /// Creates a candidate input.
        /// </summary>
        public AssignedInput(string id, string address, string usageDescription, bool isDefault)
            : base(id, address, usageDescription, null, isDefault)
        {
        }

        /// <summary>
        /// Finds the input of the address among the device's inputs.
        /// </summary>
        protected override BasePlcObject FindIo(DeviceObject device)
        {
            return device.DigitalInputs.FirstOrDefault(i => i.Address == Address);
        }
    }
}
