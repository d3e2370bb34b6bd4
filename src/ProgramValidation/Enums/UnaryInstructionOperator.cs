namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Enumeration of unary instruction operator.
    /// </summary>
    public enum UnaryInstructionOperator
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Increment
        /// </summary>
        Increment = 1,

        /// <summary>
        /// Decrement
        /// </summary>
        Decrement = 2,

        /// <summary>
        /// Sort
        /// </summary>
        Sort = 3,

        /// <summary>
        /// RotateLeft
        /// </summary>
        TableRotateLeft = 4,

        /// <summary>
        /// RotateRight
        /// </summary>
        TableRotateRight = 5,

        /// <summary>
        /// Pid object
        /// </summary>
        Pid = 6,

        /// <summary>
        /// Exchange function
        /// </summary>
        Exchange = 7,

        /// <summary>
        /// Read high speed counter
        /// </summary>
        ReadHsc = 8,

        /// <summary>
        /// Write high speed counter
        /// </summary>
        WriteHsc = 9,

        /// <summary>
        /// UserFunction without return value
        /// </summary>
        UserFunctionWithoutReturnValue = 10,

        /// <summary>
        /// Write function block
        /// </summary>
        WriteFb = 11
    }
}
