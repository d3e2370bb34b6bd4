namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Memory area of a PLC memory object (System: system bits %S).
    /// </summary>
    public enum MemoryType
    {
        Constant = 0,
        ConstantWord = 1,
        MEMORY_BITS = MemoryBit,
        MEMORY_CONSTANT_WORDS = ConstantWord,
        MEMORY_DOUBLE_WORDS = MemoryDoubleWord,
        MEMORY_WORDS = MemoryWord,
        MemoryBit = 6,
        MemoryDoubleWord = 7,
        MemoryWord = 8,
        Recipe = 9,
        Retain = 10,
        SYS_BITS = System,
        SYS_WORDS = SystemWord,
        System = 13,
        SystemWord = 14
    }
}
