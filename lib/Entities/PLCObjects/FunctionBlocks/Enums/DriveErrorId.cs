namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Error reported by a drive function block.
    /// </summary>
    public enum DriveErrorId
    {
        /// <summary>No error.</summary>
        NoError,

        /// <summary>Communication error.</summary>
        CommunicationError,

        /// <summary>Drive fault.</summary>
        DriveFault,

        /// <summary>Invalid parameter.</summary>
        InvalidParameter
    }
}
