namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Protocol run on a serial line.
    /// </summary>
    public enum Protocol
    {
        /// <summary>No protocol.</summary>
        None = 0,
        /// <summary>Modbus serial line.</summary>
        ModbusRtu = 1,
        /// <summary>Modbus serial line.</summary>
        Modbus = ModbusRtu,
        /// <summary>Modbus serial line.</summary>
        MODBUS_SERIAL_MASTER = ModbusRtu,
        /// <summary>Modbus serial line.</summary>
        ModbusSeriallineClient = ModbusRtu,
        /// <summary>ASCII protocol.</summary>
        Ascii = 2,
        /// <summary>ASCII protocol.</summary>
        ASCII = Ascii,
        /// <summary>ASCII protocol.</summary>
        AsciiCharacterMode = Ascii,
        /// <summary>Modbus serial I/O scanner.</summary>
        IoScanner = 3,
        /// <summary>Modbus serial I/O scanner.</summary>
        MBFipIOScanner = IoScanner,
        /// <summary>Remote display.</summary>
        Display = 4,
        /// <summary>Modbus slave.</summary>
        Slave = 5,
        /// <summary>Meter protocol.</summary>
        Meter = 6,
        /// <summary>Modbus with the former programming software's extensions.</summary>
        ModbusTwidoSoft = 7
    }
}
