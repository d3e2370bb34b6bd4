namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Whether a pulse generator can be configured, and with which outputs.
    /// </summary>
    public enum PtoAvailability
    {
        /// <summary>Unavailable.</summary>
        Unavailable = 0,
        /// <summary>Available.</summary>
        Available = 1,
        /// <summary>AvailableWithCw.</summary>
        AvailableWithCw = 2,
        /// <summary>AvailableWithCwCcw.</summary>
        AvailableWithCwCcw = 3,
        /// <summary>AvailableWithoutCw.</summary>
        AvailableWithoutCw = 4
    }
}
