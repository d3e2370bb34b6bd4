namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// A motion task table that a motion block plays.
    /// </summary>
    public interface IMotionTaskTable
    {
        /// <summary>
        /// Gets the index of the table.
        /// </summary>
        int MotionTaskTableIndex { get; }
    }
}
