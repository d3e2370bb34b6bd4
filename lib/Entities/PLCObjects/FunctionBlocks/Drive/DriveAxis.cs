using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive
{
    /// <summary>
    /// Drive axis a block controls; its string value is the address of the drive.
    /// </summary>
    public enum DriveAxis
    {
        /// <summary>No drive chosen.</summary>
        None,

        /// <summary>Drive %DRV0.</summary>
        [StringEnumValue("%DRV0")]
        Axis0,

        /// <summary>Drive %DRV1.</summary>
        [StringEnumValue("%DRV1")]
        Axis1,

        /// <summary>Drive %DRV2.</summary>
        [StringEnumValue("%DRV2")]
        Axis2,

        /// <summary>Drive %DRV3.</summary>
        [StringEnumValue("%DRV3")]
        Axis3,

        /// <summary>Drive %DRV4.</summary>
        [StringEnumValue("%DRV4")]
        Axis4,

        /// <summary>Drive %DRV5.</summary>
        [StringEnumValue("%DRV5")]
        Axis5,

        /// <summary>Drive %DRV6.</summary>
        [StringEnumValue("%DRV6")]
        Axis6,

        /// <summary>Drive %DRV7.</summary>
        [StringEnumValue("%DRV7")]
        Axis7
    }
}
