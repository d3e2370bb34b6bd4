using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Pulse output axis a block drives; its string value is the address of the pulse output.
    /// </summary>
    public enum PtoAxis
    {
        /// <summary>No axis chosen.</summary>
        Undefined = -1,

        /// <summary>Pulse output %PTO0.</summary>
        [StringEnumValue("%PTO0")]
        Pto0,

        /// <summary>Pulse output %PTO1.</summary>
        [StringEnumValue("%PTO1")]
        Pto1,

        /// <summary>Pulse output %PTO2.</summary>
        [StringEnumValue("%PTO2")]
        Pto2,

        /// <summary>Pulse output %PTO3.</summary>
        [StringEnumValue("%PTO3")]
        Pto3
    }
}
