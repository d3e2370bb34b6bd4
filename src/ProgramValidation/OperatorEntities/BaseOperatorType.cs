namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Entities for base operator, e.g., (), +, /, functions with and without parenthesis, etc...
    /// Those entities are as defined in IEC-61131-3 specification document.
    /// Also needed for special functions/operators, e.g., "RO", "ASCII2FLT", SETBIT", etc...
    /// </summary>
    public enum BaseOperatorType
    {
        /// <summary>
        /// Basic operator, e.g., "(", ")", "+", "-", "*", "/", etc...
        /// </summary>
        BasicOperator = 0,

        /// <summary>
        /// Function with parenthesis, e.g., EXPT(10, 5), LIMIT( 0, MY_WORD, 100 ), ...
        /// </summary>
        FunctionWithParenthesis,

        /// <summary>
        /// Function without parenthesis, e.g., RO execution, ASCII2FLT execution, ...
        /// </summary>
        FunctionWithoutParenthesis,

        /// <summary>
        /// Operator with left and right operand, e.g., ...
        /// mainly used for operator like "AndOperator", "FgtOperator", "AddOperator", "EqOperator", etc...
        /// </summary>
        OperatorWithLeftAndRightOperand,

        /// <summary>
        /// Exchange several symbols between 1 row and another one.
        /// </summary>
        Exchange
    }
}
