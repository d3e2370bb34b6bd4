namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Pulse output axis a block drives.
    /// </summary>
    public enum PtoAxis
    {
        /// <summary>No axis chosen.</summary>
        Undefined = -1,

        /// <summary>Pto0.</summary>
        Pto0,

        /// <summary>Pto1.</summary>
        Pto1,

        /// <summary>Pto2.</summary>
        Pto2,

        /// <summary>Pto3.</summary>
        Pto3
    }
}
