/*
 * A fixed token for the comma, using TokenType.Comma and the default "{0}" format.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    /// <summary>
    /// Token which represents "," symbol
    /// </summary>
    public class CommaToken : Token
    {
        public const string Comma = ",";

        public CommaToken()
            : base(Comma, TokenType.Comma)
        {
        }
    }

}
