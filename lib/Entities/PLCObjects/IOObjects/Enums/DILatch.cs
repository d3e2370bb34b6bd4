namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Latching of a digital input.
    /// </summary>
    public enum DILatch
    {
        /// <summary>No latching.</summary>
        None = 0,
        /// <summary>Latched.</summary>
        Latch = 1,
        /// <summary>Event input.</summary>
        Event = 2
    }
}
