namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

    /// <summary>
    /// Enumeration defining the binary instruction operator.
    /// </summary>
    public enum BinaryInstructionOperator
    {
        /// <summary>
        /// No operator.
        /// </summary>
        [StringEnumValue("")]
        None,

        /// <summary>
        /// Less operator.
        /// </summary>
        [StringEnumValue("<")]
        Less,

        /// <summary>
        /// Greater operator.
        /// </summary>
        [StringEnumValue(">")]
        Greater,

        /// <summary>
        /// Equals operator.
        /// </summary>
        [StringEnumValue("=")]
        Equals,

        /// <summary>
        /// LessOrEquals operator.
        /// </summary>
        [StringEnumValue("<=")]
        LessOrEquals,

        /// <summary>
        /// GreaterOrEquals operator.
        /// </summary>
        [StringEnumValue(">=")]
        GreaterOrEquals,

        /// <summary>
        /// Different operator.
        /// </summary>
        [StringEnumValue("<>")]
        Different,

        /// <summary>
        /// Sets operator.
        /// </summary>
        [StringEnumValue(":=")]
        Sets
    }
}
