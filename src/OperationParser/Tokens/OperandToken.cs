/*
 * A token that holds operand text; it checks its validity and formats its text through a
 * SimpleOperand parsed from that text.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    public class OperandToken : Token
    {
        private SimpleOperand _simpleOperand;
        public SimpleOperand SimpleOperand
        {
            // The SimpleOperand is created on first access and reused afterwards, so the text is
            // parsed at most once per token.
            get { return _simpleOperand ?? (_simpleOperand = new SimpleOperand(Expression)); }
        }

        public OperandToken(string expression) : base(expression, TokenType.Operand)
        {
        }

        public override bool IsValid
        {
            get { return SimpleOperand.IsValid; }
        }

        /// <summary>
        /// Valid operands print in their SimpleOperand form, while invalid ones fall back to the
        /// raw expression text.
        /// </summary>
        public override string ToString()
        {
            if (IsValid)
            {
                return SimpleOperand.ToString(false);
            }
            return base.ToString();
        }
    }

}
