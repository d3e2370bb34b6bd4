namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Motion task table a block plays.
    /// </summary>
    public enum PtoMotionTaskTable
    {
        /// <summary>Table0.</summary>
        Table0,

        /// <summary>Table1.</summary>
        Table1,

        /// <summary>Table2.</summary>
        Table2,

        /// <summary>Table3.</summary>
        Table3
    }
}
