namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Date format shown by the terminal.
    /// </summary>
    public enum DateFormat
    {
        NONE = 0,
        DMY = 1,
        MDY = 2,
        NoneDateFormat = NONE,
        YMD = 3,
        YYYYMMDD = 4
    }
}
