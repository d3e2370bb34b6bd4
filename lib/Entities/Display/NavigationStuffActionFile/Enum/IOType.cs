namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Kind of PLC input or output.
    /// </summary>
    public enum IOType
    {
        BitInput = 0,
        BitOutput = 1,
        Customer = 2,
        InputAnalog = 3,
        InputDiscrete = 4,
        InputStatus = 5,
        Internal = 6,
        LocalAnalogInput = 7,
        LocalAnalogOutput = 8,
        Machine = 9,
        OutputAnalog = 10,
        OutputDiscrete = 11,
        OutputStatus = 12,
        RemoteAnalogInput = 13,
        RemoteAnalogOutput = 14,
        Workspace = 15
    }
}
