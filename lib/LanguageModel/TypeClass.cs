namespace JaldeMex.Automation.SoMachineBasic.LanguageModel
{
    /// <summary>
    /// Type classes of the language model (SInt/USInt are 16 bits, DInt/UDInt 32 bits on this PLC).
    /// </summary>
    public enum TypeClass
    {
        /// <summary>Unknown.</summary>
        Unknown = 0,
        /// <summary>Bool.</summary>
        Bool = 1,
        /// <summary>Same as Bool.</summary>
        BOOL = Bool,
        /// <summary>SInt.</summary>
        SInt = 2,
        /// <summary>USInt.</summary>
        USInt = 3,
        /// <summary>Int.</summary>
        Int = 4,
        /// <summary>DInt.</summary>
        DInt = 5,
        /// <summary>Same as DInt.</summary>
        DINT = DInt,
        /// <summary>UDInt.</summary>
        UDInt = 6,
        /// <summary>Word.</summary>
        Word = 7,
        /// <summary>DWORD.</summary>
        DWORD = 8,
        /// <summary>Same as DWORD.</summary>
        Dword = DWORD,
        /// <summary>Same as DWORD.</summary>
        DoubleWord = DWORD,
        /// <summary>Real.</summary>
        Real = 9,
        /// <summary>EnumValue.</summary>
        EnumValue = 10,
        /// <summary>Unspecified.</summary>
        Unspecified = 11,
        /// <summary>ALL.</summary>
        ALL = 12,
        /// <summary>C_OTHER.</summary>
        C_OTHER = 13
    }
}
