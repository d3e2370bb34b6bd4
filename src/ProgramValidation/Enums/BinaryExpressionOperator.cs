namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Enumeration defining the binary (unary to support multi-ops) expression operator.
    /// </summary>
    public enum BinaryExpressionOperator
    {
        /// <summary>
        /// No operator.
        /// </summary>
        None,

        /// <summary>
        /// And operator.
        /// </summary>
        And,

        /// <summary>
        /// Or operator.
        /// </summary>
        Or,

        /// <summary>
        /// Xor operator.
        /// </summary>
        Xor,

        /// <summary>
        /// Plus operator.
        /// </summary>
        Plus,

        /// <summary>
        /// Minus operator.
        /// </summary>
        Minus,

        /// <summary>
        /// Times operator.
        /// </summary>
        Times,

        /// <summary>
        /// Divide operator.
        /// </summary>
        Divide,

        /// <summary>
        /// Remainder operator.
        /// </summary>
        Remainder,

        /// <summary>
        /// Power operator.
        /// </summary>
        Power,

        /// <summary>
        /// Equal operator.
        /// </summary>
        Equal,

        /// <summary>
        /// FirstEqual operator.
        /// </summary>
        FirstEqual,

        /// <summary>
        /// FirstGreater operator.
        /// </summary>
        FirstGreater,

        /// <summary>
        /// FirstLess operator.
        /// </summary>
        FirstLess,

        /// <summary>
        /// Occurrences operator.
        /// </summary>
        Occurrences,

        /// <summary>
        /// Sort operator.
        /// </summary>
        Sort,

        /// <summary>
        /// RotateLeft operator.
        /// </summary>
        RotateLeft,

        /// <summary>
        /// RotateRight operator.
        /// </summary>
        RotateRight,

        /// <summary>
        /// Interpolate operator.
        /// </summary>
        Interpolate,

        /// <summary>
        /// Round operator.
        /// </summary>
        Round,

        /// <summary>
        /// ConcatW operator.
        /// </summary>
        ConcatW,

        /// <summary>
        /// Shl operator.
        /// </summary>
        Shl,

        /// <summary>
        /// Shr operator.
        /// </summary>
        Shr,

        /// <summary>
        /// Rol operator.
        /// </summary>
        Rol,

        /// <summary>
        /// Ror operator.
        /// </summary>
        Ror,

        /// <summary>
        /// StringConcat operator.
        /// </summary>
        StringConcat,

        /// <summary>
        /// StringEqual operator.
        /// </summary>
        StringEqual,
    }
}
