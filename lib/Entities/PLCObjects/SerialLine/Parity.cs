namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Parity of a serial line.
    /// </summary>
    public enum Parity
    {
        /// <summary>No parity.</summary>
        None = 0,
        /// <summary>Even parity.</summary>
        Even = 1,
        /// <summary>Odd parity.</summary>
        Odd = 2
    }
}
