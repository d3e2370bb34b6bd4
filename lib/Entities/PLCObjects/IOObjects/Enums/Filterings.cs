namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Filter of a digital input.
    /// </summary>
    public enum Filterings
    {
        /// <summary>No filter.</summary>
        Filter_0_ms = 0,
        /// <summary>3 ms filter.</summary>
        Filter_3_ms = 3,
        /// <summary>12 ms filter.</summary>
        Filter_12_ms = 12,
        /// <summary>Regular filter.</summary>
        regular = 100,
        /// <summary>Symmetric filter.</summary>
        symmetric = 101,
        /// <summary>Asymmetric filter.</summary>
        asymmetric = 102
    }
}
