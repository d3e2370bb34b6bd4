/*
 * A token for a binary expression operator; its text, bracket flag and format string all come from
 * the operator entity it wraps.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    public class BinaryExpressionToken : Token
    {
        internal BinaryExpressionOperatorEntity BinaryExpressionOperatorEntityOperator { get; private set; }

        /// <summary>
        /// True when the operator's BaseOperatorType is FunctionWithParenthesis.
        /// </summary>
        public bool HasBracket { get { return BinaryExpressionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.FunctionWithParenthesis; } }

        public BinaryExpressionToken(BinaryExpressionOperatorEntity binaryExpressionOperatorEntity) : base(binaryExpressionOperatorEntity.Name, TokenType.BinaryExpressionOperator)
        {
            BinaryExpressionOperatorEntityOperator = binaryExpressionOperatorEntity;
        }

        /// <summary>
        /// Replaces the base "{0}" format with the operator entity's own format string.
        /// </summary>
        public override string Format()
        {
            return BinaryExpressionOperatorEntityOperator.StringFormat();
        }
    }
}
