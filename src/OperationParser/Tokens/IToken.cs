namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    /// <summary>
    /// Basic expression token.
    /// </summary>
    public interface IToken
    {
        /// <summary>
        /// Gets the main expression of the token.
        /// </summary>
        /// <value>The expression.</value>
        string Expression { get; }

        /// <summary>
        /// Gets the type of the token.
        /// </summary>
        /// <value>The type of the token.</value>
        TokenType TokenType { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IToken"/> is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        bool IsValid { get; }

        /// <summary>
        /// Returns the string value of this <see cref="IToken"/>.
        /// </summary>
        /// <returns>
        ///   String value of the token.
        /// </returns>
        string ToString();

        /// <summary>
        /// Format linked to the type
        /// </summary>
        /// <returns>
        /// a string depending on the token type
        /// </returns>
        string Format();
    }
}
