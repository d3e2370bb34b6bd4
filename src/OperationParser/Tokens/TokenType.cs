namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    /// <summary>
    /// Descriptor token types.
    /// </summary>
    public enum TokenType
    {
        /// <summary>
        /// token type is not defined
        /// </summary>
        None,

        /// <summary>
        /// Comma token.
        /// </summary>
        Comma,

        /// <summary>
        /// Left bracket token.
        /// </summary>
        LeftBracket,

        /// <summary>
        /// Right bracket token.
        /// </summary>
        RightBracket,

        /// <summary>
        /// Unary operator token.
        /// </summary>
        UnaryOperator,

        /// <summary>
        /// Unary, comparison or operation operator
        /// </summary>
        BinaryExpressionOperator,

        /// <summary>
        /// mainly converter
        /// </summary>
        BinaryInstructionOperator,

        /// <summary>
        /// Operand token.
        /// </summary>
        Operand
    }
}
