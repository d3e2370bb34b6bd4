namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Kind of widget drawn on a screen.
    /// </summary>
    public enum WidgetType
    {
        AnalogLogicalCurve = 0,
        ColumnBar = 1,
        GroupBar = 2,
        VerticalLine = 3
    }
}
