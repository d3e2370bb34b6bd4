namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Orientation of a scroll bar (same values as the designer's System.Windows.Controls.Orientation).
    /// </summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }
}
