namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Stop bits of a serial line.
    /// </summary>
    public enum StopBits
    {
        /// <summary>One stop bit.</summary>
        One = 1,
        /// <summary>One stop bit.</summary>
        SerialStopBits1 = One,
        /// <summary>Two stop bits.</summary>
        Two = 2,
        /// <summary>Two stop bits.</summary>
        SerialStopBits2 = Two
    }
}
