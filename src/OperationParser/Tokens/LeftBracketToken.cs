/*
 * A fixed token for the opening bracket, using TokenType.LeftBracket and the default "{0}" format.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    /// <summary>
    /// Token which represents "(" symbol
    /// </summary>
    public class LeftBracketToken : Token
    {
        public const string Bracket = "(";

        public LeftBracketToken()
            : base(Bracket, TokenType.LeftBracket)
        {
        }
    }

}
