namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Time format shown by the terminal.
    /// </summary>
    public enum TimeFormat
    {
        NONE = 0,
        DDD_HMS = 1,
        H24 = 2,
        NoneTimeFormat = NONE,
        hhmmAMPM = 3,
        hhmmssAMPM = 4
    }
}
