namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Transmission mode of a Modbus serial line.
    /// </summary>
    public enum TransmissionMode
    {
        /// <summary>RTU.</summary>
        Rtu = 0,
        /// <summary>RTU.</summary>
        RTU = Rtu,
        /// <summary>ASCII.</summary>
        Ascii = 1,
        /// <summary>ASCII.</summary>
        ASCII = Ascii,
        /// <summary>Master.</summary>
        Master = 2
    }
}
