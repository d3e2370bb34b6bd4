namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Data bits of a serial line.
    /// </summary>
    public enum DataBits
    {
        /// <summary>7 data bits.</summary>
        D7 = 7,
        /// <summary>7 data bits.</summary>
        Data7 = D7,
        /// <summary>7 data bits.</summary>
        Seven = D7,
        /// <summary>7 data bits.</summary>
        SevenBits = D7,
        /// <summary>8 data bits.</summary>
        D8 = 8,
        /// <summary>8 data bits.</summary>
        Data8 = D8,
        /// <summary>8 data bits.</summary>
        Eight = D8,
        /// <summary>8 data bits.</summary>
        EightBits = D8
    }
}
