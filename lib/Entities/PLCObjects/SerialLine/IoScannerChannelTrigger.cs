namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// What makes an I/O-scanner channel exchange.
    /// </summary>
    public enum IoScannerChannelTrigger
    {
        /// <summary>Each cycle.</summary>
        Cyclic = 0,
        /// <summary>When a value changes.</summary>
        OnChange = 1,
        /// <summary>When a memory bit is set.</summary>
        MemoryBit = 2
    }
}
