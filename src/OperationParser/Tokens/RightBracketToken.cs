/*
 * A fixed token for the closing bracket, using TokenType.RightBracket and the default "{0}"
 * format.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    /// <summary>
    /// Token which represents ")" symbol
    /// </summary>
    public class RightBracketToken : Token
    {
        public const string Bracket = ")";
        public RightBracketToken()
            : base(Bracket, TokenType.RightBracket)
        {
        }
    }
}
