namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Selection mode of a zone.
    /// </summary>
    public enum SelectedModeType
    {
        NORMAL = 0,
        NavigationKeyAbsolute = 1,
        SELECTED = 2,
        Unselected = 3
    }
}
