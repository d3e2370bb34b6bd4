/*
 * A token for a unary operator; its text, bracket flag and format string all come from the
 * operator entity it wraps.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    public class UnaryExpressionToken : Token
    {
        public UnaryExpressionOperatorEntity UnaryExpressionOperatorEntityOperator { get; private set; }

        /// <summary>
        /// True when the operator's BaseOperatorType is FunctionWithParenthesis.
        /// </summary>
        public bool HasBracket { get { return UnaryExpressionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.FunctionWithParenthesis; } }

        public UnaryExpressionToken(UnaryExpressionOperatorEntity unaryExpressionOperatorEntity) : base(unaryExpressionOperatorEntity.Name, TokenType.UnaryOperator)
        {
            UnaryExpressionOperatorEntityOperator = unaryExpressionOperatorEntity;
        }

        /// <summary>
        /// Replaces the base "{0}" format with the operator entity's own format string.
        /// </summary>
        public override string Format()
        {
            return UnaryExpressionOperatorEntityOperator.StringFormat();
        }
    }
}
