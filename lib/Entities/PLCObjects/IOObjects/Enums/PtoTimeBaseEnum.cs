namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Time base of a pulse train output.
    /// </summary>
    public enum PtoTimeBaseEnum
    {
        /// <summary>PTO_TIME_BASE_100_US.</summary>
        PTO_TIME_BASE_100_US = 0,
        /// <summary>PTO_TIME_BASE_100_US.</summary>
        Microseconds = PTO_TIME_BASE_100_US,
        /// <summary>PTO_TIME_BASE_1_MS.</summary>
        PTO_TIME_BASE_1_MS = 1,
        /// <summary>PTO_TIME_BASE_10_MS.</summary>
        PTO_TIME_BASE_10_MS = 2,
        /// <summary>PTO_TIME_BASE_100_MS.</summary>
        PTO_TIME_BASE_100_MS = 3
    }
}
