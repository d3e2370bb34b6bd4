namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Kind of screen zone; a zone holding several kinds of attributes combines the flags.
    /// </summary>
    [System.Flags]
    public enum AttributeTypeEnum
    {
        None = 0,
        StaticText = 1,
        AttributeWidgetPageHeader = 2,
        Buffer = 4,
        DynText12 = 8,
        Eol = 16,
        GenericDetailedTable = 32,
        GenericList = 64,
        GenericTable = 128,
        Image = 256,
        ListHistory = 512,
        PARAMETER = 1024,
        System = 2048,
        TableInfinite = 4096,
        ZonePage = 8192
    }
}
