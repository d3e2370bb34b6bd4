namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Filter of a fast digital input.
    /// </summary>
    public enum DIFilterings
    {
        /// <summary>No filter.</summary>
        NoFilter = 0,
        /// <summary>1 ms filter.</summary>
        Filter1ms = 1,
        /// <summary>4 ms filter.</summary>
        Filter4ms = 4,
        /// <summary>12 ms filter.</summary>
        Filter12ms = 12
    }
}
