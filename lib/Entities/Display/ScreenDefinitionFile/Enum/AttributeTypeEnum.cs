namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Kind of screen zone.
    /// </summary>
    public enum AttributeTypeEnum
    {
        StaticText = 0,
        AttributeWidgetPageHeader = 1,
        Buffer = 2,
        DynText12 = 3,
        Eol = 4,
        GenericDetailedTable = 5,
        GenericList = 6,
        GenericTable = 7,
        Image = 8,
        ListHistory = 9,
        PARAMETER = 10,
        System = 11,
        TableInfinite = 12,
        ZonePage = 13
    }
}
