namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Memory space where the terminal allocates a data object.
    /// </summary>
    public enum MemorySpace
    {
        LOCAL = 0,
        CM = 1,
        DataMemory = 2,
        Persistent = 3,
        SZM = 4,
        ZM = 5
    }
}
