namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Error reported by a drive axis.
    /// </summary>
    public enum DriveAxisErrorId
    {
        /// <summary>No error.</summary>
        NoError,

        /// <summary>Communication timeout.</summary>
        CommunicationTimeout,

        /// <summary>Drive fault.</summary>
        DriveFault,

        /// <summary>Invalid axis.</summary>
        InvalidAxis
    }
}
