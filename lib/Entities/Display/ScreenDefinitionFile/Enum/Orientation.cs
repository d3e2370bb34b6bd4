namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Orientation of a scroll bar.
    /// </summary>
    public enum Orientation
    {
        Vertical = 0,
        Horizontal = 1
    }
}
