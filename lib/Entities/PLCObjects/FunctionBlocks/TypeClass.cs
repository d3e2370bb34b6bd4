namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Type class a value or a function block element is compiled as.
    /// </summary>
    public enum TypeClass
    {
        /// <summary>Type not known.</summary>
        Unknown = 0,

        /// <summary>Type not given; same as <see cref="Unknown"/>.</summary>
        Unspecified = 0,

        /// <summary>Boolean.</summary>
        Bool = 1,

        /// <summary>Boolean; same as <see cref="Bool"/>.</summary>
        BOOL = 1,

        /// <summary>Signed 8-bit integer.</summary>
        SInt = 2,

        /// <summary>Unsigned 8-bit integer.</summary>
        USInt = 3,

        /// <summary>Signed 16-bit integer.</summary>
        Int = 4,

        /// <summary>16-bit word.</summary>
        Word = 5,

        /// <summary>Signed 32-bit integer.</summary>
        DInt = 6,

        /// <summary>Signed 32-bit integer; same as <see cref="DInt"/>.</summary>
        DINT = 6,

        /// <summary>Unsigned 32-bit integer.</summary>
        UDInt = 7,

        /// <summary>32-bit double word.</summary>
        Dword = 8,

        /// <summary>32-bit double word; same as <see cref="Dword"/>.</summary>
        DWORD = 8,

        /// <summary>32-bit double word; same as <see cref="Dword"/>.</summary>
        DoubleWord = 8,

        /// <summary>32-bit floating point.</summary>
        Real = 9,

        /// <summary>Member of an enumeration.</summary>
        EnumValue = 10,

        /// <summary>Any other type; not checked.</summary>
        C_OTHER = 11,

        /// <summary>Any type; not checked.</summary>
        ALL = 12
    }
}
