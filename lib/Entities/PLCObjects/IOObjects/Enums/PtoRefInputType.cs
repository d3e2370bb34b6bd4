namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Contact type of a reference input.
    /// </summary>
    public enum PtoRefInputType
    {
        /// <summary>NormallyOpen.</summary>
        NormallyOpen = 0,
        /// <summary>NormallyClosed.</summary>
        NormallyClosed = 1
    }
}
