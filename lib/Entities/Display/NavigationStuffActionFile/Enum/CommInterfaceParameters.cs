namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Parameter of a communication interface read or written by the terminal.
    /// </summary>
    public enum CommInterfaceParameters
    {
        Address = 0,
        Baudrate = 1,
        DataFormat = 2,
        DefaultGateway = 3,
        HardwareInterrupt = 4,
        ModbusAddress = 5,
        Mode = 6,
        NetworkName = 7,
        Parity = 8,
        Polarization = 9,
        StopBit = 10,
        SubnetMask = 11
    }
}
