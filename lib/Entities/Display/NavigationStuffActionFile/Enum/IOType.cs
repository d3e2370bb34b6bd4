namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Kind of PLC input or output.
    /// </summary>
    public enum IOType
    {
        /// <summary>
        /// No member is 0, the default, so an unset IoValue.TypeIO gets no prefix: module 1,
        /// channel 2 prints 1.2.
        /// </summary>
        BitInput = InputDiscrete,
        BitOutput = OutputDiscrete,
        Customer = 2,
        InputAnalog = 3,
        InputDiscrete = 4,
        InputStatus = 5,
        Internal = 6,
        LocalAnalogInput = InputAnalog,
        LocalAnalogOutput = OutputAnalog,
        Machine = 9,
        OutputAnalog = 10,
        OutputDiscrete = 11,
        OutputStatus = 12,
        RemoteAnalogInput = 13,
        RemoteAnalogOutput = 14,
        Workspace = 15
    }
}
