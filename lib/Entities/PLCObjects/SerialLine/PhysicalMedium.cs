namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Physical medium of a serial line.
    /// </summary>
    public enum PhysicalMedium
    {
        /// <summary>RS-232.</summary>
        Rs232 = 0,
        /// <summary>RS-232.</summary>
        RS232 = Rs232,
        /// <summary>RS-485.</summary>
        Rs485 = 1,
        /// <summary>RS-485.</summary>
        RS485 = Rs485,
        /// <summary>Plain serial line (RS-485).</summary>
        Serial = Rs485,
        /// <summary>Plain serial line (RS-485).</summary>
        SerialLine = Rs485,
        /// <summary>Through a modem.</summary>
        Modem = 2
    }
}
