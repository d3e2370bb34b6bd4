namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Display mode of a zone.
    /// </summary>
    public enum DisplayModeType
    {
        DISPLAY = 0,
        DisplayKeyFunction = 1,
        Fixed = 2,
        MODE_OVW = 3
    }
}
