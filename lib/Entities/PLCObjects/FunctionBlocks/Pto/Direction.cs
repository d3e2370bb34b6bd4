namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Direction of a motion.
    /// </summary>
    public enum Direction
    {
        /// <summary>Positive.</summary>
        Positive,

        /// <summary>Negative.</summary>
        Negative
    }
}
