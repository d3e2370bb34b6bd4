namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Enumeration of object types.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Bit
        /// </summary>
        Bit = 0,

        /// <summary>
        /// Bit rising-falling edge
        /// </summary>
        BitRisingFallingEdge,

        /// <summary>
        /// Word
        /// </summary>
        Word,

        /// <summary>
        /// Double word
        /// </summary>
        DoubleWord,

        /// <summary>
        /// Float
        /// </summary>
        Float,

        /// <summary>
        /// Index word
        /// </summary>
        IndexWord,

        /// <summary>
        /// Index double word
        /// </summary>
        IndexDoubleWord,

        /// <summary>
        /// Index float
        /// </summary>
        IndexFloat,

        /// <summary>
        /// Range bit
        /// </summary>
        RangeBit,

        /// <summary>
        /// Range word
        /// </summary>
        RangeWord,

        /// <summary>
        /// Range double word
        /// </summary>
        RangeDoubleWord,

        /// <summary>
        /// Range float
        /// </summary>
        RangeFloat,

        /// <summary>
        /// Word without legacy
        /// </summary>
        WordWithoutLegacy,

        /// <summary>
        /// Word with axis
        /// </summary>
        WordWithAxis
    }
}
