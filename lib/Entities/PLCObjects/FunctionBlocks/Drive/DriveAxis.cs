namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive
{
    /// <summary>
    /// Drive axis a block controls.
    /// </summary>
    public enum DriveAxis
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Axis0.</summary>
        Axis0,

        /// <summary>Axis1.</summary>
        Axis1,

        /// <summary>Axis2.</summary>
        Axis2,

        /// <summary>Axis3.</summary>
        Axis3,

        /// <summary>Axis4.</summary>
        Axis4,

        /// <summary>Axis5.</summary>
        Axis5,

        /// <summary>Axis6.</summary>
        Axis6,

        /// <summary>Axis7.</summary>
        Axis7
    }
}
