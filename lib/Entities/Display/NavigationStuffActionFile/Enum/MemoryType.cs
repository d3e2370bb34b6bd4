namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Memory area of a PLC memory object.
    /// </summary>
    public enum MemoryType
    {
        Constant = 0,
        ConstantWord = 1,
        MEMORY_BITS = 2,
        MEMORY_CONSTANT_WORDS = 3,
        MEMORY_DOUBLE_WORDS = 4,
        MEMORY_WORDS = 5,
        MemoryBit = 6,
        MemoryDoubleWord = 7,
        MemoryWord = 8,
        Recipe = 9,
        Retain = 10,
        SYS_BITS = 11,
        SYS_WORDS = 12,
        System = 13,
        SystemWord = 14
    }
}
