/*
 * Describes the six trigonometric assignments, where a float target receives SIN, COS, TAN, ASIN,
 * ACOS or ATAN applied to one float argument in parentheses. BuildRegex produces a single pattern
 * that covers all six keywords through one alternation. BuildOperatorEntities registers one entity
 * per keyword, using the same six names as that alternation.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Trigonometric instructions
    /// </summary>
    public sealed class TrigonometricInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Contructor
        /// </summary>
        public TrigonometricInstructionsFactory()
        {
            InvalidateAll();
        }

        #region Protected overriden method

        /// <summary>
        /// Construct regex
        /// </summary>
        protected override void BuildRegex()
        {
            // The trailing "?" makes the OPER group optional, so a line matches with or without
            // that prefix.
            AddPart(UnaryOperator, "(OPER)?");
            AddOpenBrace();
            // The target must be a Float object that can be written.
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operator1, ":=");
            // This one alternation lets a single memorized pattern accept all six functions. ASIN
            // cannot be taken for SIN because the SIN branch fails on the leading 'A'.
            AddPart(Operator2, @"(SIN|COS|TAN|ASIN|ACOS|ATAN)");
            AddOpenParenthesis();
            // The argument must also be a Float, so calls such as SIN of a word object do not
            // match this pattern.
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();
        }

        /// <summary>
        /// Construct operator entities models
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // The final 1 is the parameter count, matching the single operand inside the
            // parentheses. UdfCallInstructionsFactory passes its real parameter count in this same
            // position.
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Sine, "SIN", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Cosine, "COS", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Tangent, "TAN", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.ArcSine, "ASIN", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.ArcCosine, "ACOS", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.ArcTangent, "ATAN", BaseOperatorType.FunctionWithParenthesis, 1));
        }

        #endregion
    }
}
