namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// How an I/O scanner channel accesses the device.
    /// </summary>
    public enum IoScannerChannelAccessType
    {
        /// <summary>Default access.</summary>
        Default = 0,
        /// <summary>AutomaticDetection access.</summary>
        AutomaticDetection = 1,
        /// <summary>Digital access.</summary>
        Digital = 2,
        /// <summary>Analog access.</summary>
        Analog = 3,
        /// <summary>Coils access.</summary>
        Coils = 4,
        /// <summary>Registers access.</summary>
        Registers = 5,
        /// <summary>ReadCoils access.</summary>
        ReadCoils = 6,
        /// <summary>ReadDiscreteInputs access.</summary>
        ReadDiscreteInputs = 7,
        /// <summary>ReadInputRegisters access.</summary>
        ReadInputRegisters = 8,
        /// <summary>ReadMultiple access.</summary>
        ReadMultiple = 9,
        /// <summary>ReadMultipleRegisters access.</summary>
        ReadMultipleRegisters = 10,
        /// <summary>ReadMultipleWriteMultipleEveryScan access.</summary>
        ReadMultipleWriteMultipleEveryScan = 11,
        /// <summary>ReadWriteMultipleRegisters access.</summary>
        ReadWriteMultipleRegisters = 12,
        /// <summary>WriteSingleCoils access.</summary>
        WriteSingleCoils = 13,
        /// <summary>WriteSingleRegister access.</summary>
        WriteSingleRegister = 14,
        /// <summary>WriteMultipleRegisters access.</summary>
        WriteMultipleRegisters = 15,
        /// <summary>WriteMultipleEveryScan access.</summary>
        WriteMultipleEveryScan = 16,
        /// <summary>SendReceiveBit access.</summary>
        SendReceiveBit = 17,
        /// <summary>SendReceiveRegister access.</summary>
        SendReceiveRegister = 18,
        /// <summary>SendReceiveRegisterPerCommand access.</summary>
        SendReceiveRegisterPerCommand = 19,
        /// <summary>SendReceiveRegisterToggle access.</summary>
        SendReceiveRegisterToggle = 20,
        /// <summary>StaticBit access.</summary>
        StaticBit = 21,
        /// <summary>StaticRegisterPerCommand access.</summary>
        StaticRegisterPerCommand = 22,
        /// <summary>StaticRegisterToggle access.</summary>
        StaticRegisterToggle = 23,
        /// <summary>Write multiple registers done by a read/write multiple registers request.</summary>
        WriteMultipleRegisters__With_ReadWriteRegister = 24,
        /// <summary>Legacy digital read (bits to %IN).</summary>
        Digital_Read = 25,
        /// <summary>Legacy digital write (bits from %QN).</summary>
        Digital_Write = 26,
        /// <summary>Legacy analog read (registers to %IWN).</summary>
        Analog_Read = 27,
        /// <summary>Legacy analog write (registers from %QWN).</summary>
        Analog_Write = 28,
        /// <summary>Legacy analog read and write (%IWN and %QWN).</summary>
        Analog_Read_Write = 29,
        /// <summary>Read coils, function code 01 (bits to %IN).</summary>
        Coils_FC_01 = 30,
        /// <summary>Write multiple coils, function code 15 (bits from %QN).</summary>
        Coils_FC_15 = 31,
        /// <summary>Read input registers, function code 04 (registers to %IWN).</summary>
        Registers_FC_04 = 32,
        /// <summary>Write multiple registers, function code 16 (registers from %QWN).</summary>
        Registers_FC_16 = 33
    }
}
