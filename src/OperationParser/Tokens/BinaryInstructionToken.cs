/*
 * A token for a binary instruction operator; its text, bracket flag and format string all come
 * from the operator entity it wraps.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    public class BinaryInstructionToken : Token
    {
        internal BinaryInstructionOperatorEntity BinaryInstructionOperatorEntityOperator { get; private set; }

        /// <summary>
        /// True when the operator's BaseOperatorType is FunctionWithParenthesis.
        /// </summary>
        public bool HasBracket { get { return BinaryInstructionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.FunctionWithParenthesis; } }

        public BinaryInstructionToken(BinaryInstructionOperatorEntity binaryInstructionOperatorEntity) : base(binaryInstructionOperatorEntity.Name, TokenType.BinaryInstructionOperator)
        {
            BinaryInstructionOperatorEntityOperator = binaryInstructionOperatorEntity;
        }

        /// <summary>
        /// Replaces the base "{0}" format with the operator entity's own format string.
        /// </summary>
        public override string Format()
        {
            return BinaryInstructionOperatorEntityOperator.StringFormat();
        }
    }
}
