namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Time window of a frequency meter.
    /// </summary>
    public enum HscTimeWindowEnum
    {
        /// <summary>Ms250.</summary>
        Ms250 = 0,
        /// <summary>TimeWindow246.</summary>
        TimeWindow246 = 1,
        /// <summary>TimeWindow959.</summary>
        TimeWindow959 = 2
    }
}
