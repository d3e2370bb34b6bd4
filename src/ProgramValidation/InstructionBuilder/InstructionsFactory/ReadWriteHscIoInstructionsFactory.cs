/*
 * Defines Word assignments whose source is READ_IMM_IN or WRITE_IMM_OUT applied to one Word
 * operand in parentheses. BuildRegex builds a single pattern closed by MemorizeRegex.
 * BuildOperatorEntities adds each operator twice, once as an expression entity and once as an
 * instruction entity.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// InstructionsFactory for ReadWriteHscIo Instructions.
    /// </summary>
    public sealed class ReadWriteHscIoInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadWriteHscIoInstructionsFactory"/> class.
        /// </summary>
        public ReadWriteHscIoInstructionsFactory()
        {  
            // The constructor only calls the inherited InvalidateAll and does no pattern or entity
            // setup of its own.
            InvalidateAll();
        }

        #region protected Method

        #region Regex
        /// <summary>
        /// Builds regex 
        /// </summary>
        protected override void BuildRegex()
        {
            // The optional OPER prefix and the brace pair give the same outer shape as the
            // arithmetic patterns.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            // The operator alternatives are written without an enclosing group, unlike the grouped
            // alternatives in the other factories.
            AddPart(Operator2, "READ_IMM_IN|WRITE_IMM_OUT", false);
            // The parentheses around Operand2 match FunctionWithParenthesis in the entities below,
            // and that single operand matches the trailing argument 1.
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();
        }
        #endregion Regex

        #region Operator Entities
        /// <summary>
        /// Builds operator entities.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // The expression entity and the instruction entity for a symbol share the same text,
            // operator type and count, and differ only in class and enum.
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.ReadHsc, "READ_IMM",
                BaseOperatorType.FunctionWithParenthesis, 1));

            // Goes with the expression entity above under the same READ_IMM symbol.
            OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.ReadHsc, "READ_IMM",
                BaseOperatorType.FunctionWithParenthesis, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.WriteHsc, "WRITE_IMM",
                BaseOperatorType.FunctionWithParenthesis, 1));

            OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.WriteHsc, "WRITE_IMM",
                BaseOperatorType.FunctionWithParenthesis, 1));
        }
        #endregion Operator Entities

        #endregion Protected Method
    }
}
