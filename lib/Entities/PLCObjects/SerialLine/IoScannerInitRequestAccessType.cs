namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// The Modbus request an I/O scanner init request sends to its device.
    /// </summary>
    public enum IoScannerInitRequestAccessType
    {
        /// <summary>Write a single holding register (function code 06).</summary>
        CH_REG_HOLDING_WRITE_SINGLE_REGISTER = 0,

        /// <summary>Write multiple holding registers (function code 16).</summary>
        CH_REG_HOLDING_WRITE_MULTIPLE_REGISTER = 1,

        /// <summary>Write a single coil (function code 05).</summary>
        CO_STATUS_WRITE_SINGLE_COIL = 2,

        /// <summary>Write multiple coils (function code 15).</summary>
        CO_STATUS_READ_WRITE = 3,

        /// <summary>Write a block of registers whose values may differ from one another.</summary>
        AllWriteAllowDifferent = 4
    }
}
