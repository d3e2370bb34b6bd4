namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Data bits of a modem line.
    /// </summary>
    public enum ModemDataBits
    {
        /// <summary>7 data bits.</summary>
        Data7 = 7,
        /// <summary>7 data bits.</summary>
        Seven = Data7,
        /// <summary>8 data bits.</summary>
        Data8 = 8,
        /// <summary>8 data bits.</summary>
        Eight = Data8
    }
}
