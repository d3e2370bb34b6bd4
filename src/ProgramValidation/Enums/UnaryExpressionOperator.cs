namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Enumeration of unary expression operator.
    /// </summary>
    public enum UnaryExpressionOperator
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Not
        /// </summary>
        Not = 1,

        /// <summary>
        /// Square root
        /// </summary>
        Sqrt = 2,

        /// <summary>
        /// Increment
        /// </summary>
        Increment = 3,

        /// <summary>
        /// Decrement
        /// </summary>
        Decrement = 4,

        /// <summary>
        /// Absolute value
        /// </summary>
        Abs = 5,

        /// <summary>
        /// Integer truncation
        /// </summary>
        Trunc = 6,

        /// <summary>
        /// Log value
        /// </summary>
        Log = 7,

        /// <summary>
        /// Exponential
        /// </summary>
        Exp = 8,

        /// <summary>
        /// Ln value
        /// </summary>
        Ln = 9,

        /// <summary>
        /// Sine
        /// </summary>
        Sine = 10,

        /// <summary>
        /// Cosine
        /// </summary>
        Cosine = 11,

        /// <summary>
        /// Tangent
        /// </summary>
        Tangent = 12,

        /// <summary>
        /// Arc sine
        /// </summary>
        ArcSine = 13,

        /// <summary>
        /// Arc cosine
        /// </summary>
        ArcCosine = 14,

        /// <summary>
        /// Arc tangent
        /// </summary>
        ArcTangent = 15,

        /// <summary>
        /// Sum
        /// </summary>
        Sum = 16,

        /// <summary>
        /// Maximum
        /// </summary>
        Maximum = 17,

        /// <summary>
        /// Minimum
        /// </summary>
        Minimum = 18,

        /// <summary>
        /// Mean
        /// </summary>
        Mean = 19,

        /// <summary>
        /// Ascii to float
        /// </summary>
        AsciiToFloat = 20,

        /// <summary>
        /// Float to ascii
        /// </summary>
        FloatToAscii = 21,

        /// <summary>
        /// Ascii to int
        /// </summary>
        AsciiToInt = 22,

        /// <summary>
        /// Int to ascii
        /// </summary>
        IntToAscii = 23,

        /// <summary>
        /// Int to real
        /// </summary>
        IntToReal = 24,

        /// <summary>
        /// Real to int
        /// </summary>
        RealToInt = 25,

        /// <summary>
        /// DInteger to real
        /// </summary>
        DIntToReal = 26,

        /// <summary>
        /// Real to dInteger
        /// </summary>
        RealToDInt = 27,

        /// <summary>
        /// Dinteger to ascii
        /// </summary>
        DIntToAscii = 28,

        /// <summary>
        /// Ascii to dinteger
        /// </summary>
        AsciiToDInt = 29,

        /// <summary>
        /// Lw
        /// </summary>
        Lw = 30,

        /// <summary>
        /// Hw
        /// </summary>
        Hw = 31,

        /// <summary>
        /// Dword
        /// </summary>
        Dword = 32,

        /// <summary>
        /// Degree to radian
        /// </summary>
        DegToRad = 33,

        /// <summary>
        /// Radian to degree
        /// </summary>
        RadToDeg = 34,

        /// <summary>
        /// Table to integer
        /// </summary>
        Bti = 35,

        /// <summary>
        /// Integer to table
        /// </summary>
        Itb = 36,

        /// <summary>
        /// Pid object
        /// </summary>
        Pid = 37,

        /// <summary>
        /// Exchange function
        /// </summary>
        Exchange = 38,

        /// <summary>
        /// Read digital input
        /// </summary>
        ReadDigitalInput = 39,

        /// <summary>
        /// Write to digital output
        /// </summary>
        WriteDigitalOutput = 40,

        /// <summary>
        /// Read high speed counter
        /// </summary>
        ReadHsc = 41,

        /// <summary>
        /// Write hihg speed counter
        /// </summary>
        WriteHsc = 42,

        /// <summary>
        /// UserFunction with return value
        /// </summary>
        UserFunctionWithReturnValue = 43,

        /// <summary>
        /// UserFunction without return value
        /// </summary>
        UserFunctionWithoutReturnValue = 44,

        /// <summary>
        /// Read function block
        /// </summary>
        ReadFb = 45,

        /// <summary>
        /// Write function block
        /// </summary>
        WriteFb = 46,

        /// <summary>
        /// String Length
        /// </summary>
        StringLength = 47,

        /// <summary>
        /// Swap operator
        /// </summary>
        Swap = 48,
    }
}
