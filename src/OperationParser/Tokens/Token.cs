/*
 * Base class for tokens; it stores the expression text and the token type. Tokens count as valid
 * by default and format through a plain placeholder.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    public abstract class Token : IToken
    {
        protected Token(string expression, TokenType tokenType)
        {
            Expression = expression;
            TokenType = tokenType;
        }

        public string Expression { get; private set; }

        public TokenType TokenType { get; private set; }

        public virtual bool IsValid
        {
            get { return true; }
        }

        public override string ToString()
        {
            return Expression;
        }

        public virtual string Format()
        {
            // A bare placeholder that outputs the token's text unchanged; operator tokens override
            // it.
            return "{0}";
        }
    }
}
