/*
 * Validation rule for arithmetic instructions whose right side is an expression of two operands,
 * where some operand refers to a function-block parameter named Axis. IsActive decides whether the
 * rule applies by searching the result, operand 2 and operand 3 for an Axis parameter. Execute
 * then reports one error for the first operand that is any function-block parameter, in the same
 * order, and stops there. RaiseError turns each error state into a result that carries the text of
 * the offending operand.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Pto
{
    /// <summary>
    /// PtoFbAxisBasicOperationArithmeticRule class : analyzer that checks binary instructions of arithmetic basic operation containing an operand on an machine expert
    /// pto axis function block.
    /// </summary>
    public class PtoFbAxisBasicOperationArithmeticRule : FbRuleBase
    {
        /// <summary>
        /// PtoFbAxisBasicOperationArithmeticRule Constructor
        /// </summary>
        public PtoFbAxisBasicOperationArithmeticRule()
        {
            IsRelevantFor = RuleAbout.Arithmetic;
        }

        /// <summary>
        /// Analyzes binary instruction to decide if this rule is active 
        /// </summary>
        /// <param name="binaryInstruction">binary instruction</param>
        /// <returns>true if this rule is active</returns>
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Comparisons, and right operands that are not basic arithmetic operations, never
            // reach the axis search.
            if (base.IsActive(binaryInstruction) && binaryInstruction.IsValidComparison == false && OperandHelper.IsBasicOperationArithmetic(binaryInstruction.RightOperand))
            {
                IFunctionBlockParameterElement fbParameter = null;
                // Each function block operand is looked at, in the order result, operand 2,
                // operand 3, until an Axis is found.
                if (binaryInstruction.LeftOperand.IsFunctionBlock)
                {
                    fbParameter = OperandHelper.FindFunctionBlockParameter(binaryInstruction.LeftOperand.FunctionBlock);
                }
                // A parameter found earlier that is not Axis is overwritten by the later checks.
                // For example, a result on a non-Axis parameter with operand 3 on Axis still makes
                // the rule active.
                if (!IsAxisParameter(fbParameter) && binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                {
                    fbParameter = OperandHelper.FindFunctionBlockParameter(binaryInstruction.RightOperand.Expression.LeftOperand.FunctionBlock);
                }
                if (!IsAxisParameter(fbParameter) && binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                {
                    fbParameter = OperandHelper.FindFunctionBlockParameter(binaryInstruction.RightOperand.Expression.RightOperand.FunctionBlock);
                }
                // When no operand is a function block, fbParameter stays null and the rule is
                // inactive.
                return IsAxisParameter(fbParameter);
            }
            return false;
        }

        private static bool IsAxisParameter(IFunctionBlockParameterElement fbParameter)
        {
            // The comparison is case-insensitive, so "axis" and "AXIS" also match.
            return fbParameter != null &&
                   String.Equals(fbParameter.VisibleName, "Axis", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Analyzes binary instruction
        /// </summary>
        protected override void Execute()
        {
            ComposedOperand leftOperand = AnalyzingInstruction.LeftOperand;
            SimpleOperand operand2 = AnalyzingInstruction.RightOperand.Expression.LeftOperand;
            SimpleOperand operand3 = AnalyzingInstruction.RightOperand.Expression.RightOperand;

            // Unlike IsActive, Execute flags any function-block parameter here, not only Axis.
            IFunctionBlockParameterElement resultFbParameter = leftOperand.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(leftOperand.FunctionBlock) : null;
            if (resultFbParameter != null)
            {
                // A result operand on a function-block parameter is reported with the localized
                // unsupported-multi-operand message rather than through RaiseError.
                ResultsHelper.AddResult(LadderValidationStates.MultiOperandCustomMessage, LocalizationResources.AxisUnsupportedMultiop);
                return;
            }

            IFunctionBlockParameterElement leftFbParameter = operand2.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(operand2.FunctionBlock) : null;
            if (leftFbParameter != null)
            {
                RaiseError(LadderValidationStates.InvalidTypeOp2RightOperand);
                // Each error path returns at once, so Execute adds at most one result per
                // instruction.
                return;
            }

            IFunctionBlockParameterElement rightFbParameter = operand3.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(operand3.FunctionBlock) : null;
            if (rightFbParameter != null)
            {
                RaiseError(LadderValidationStates.InvalidTypeOp3RightOperand);
            }
        }

        /// <summary>
        /// Raises an error is analyzing ladder
        /// </summary>
        /// <param name="state">error state</param>
        protected override void RaiseError(LadderValidationStates state)
        {
            // InvalidTypeRightOperand reports the whole right expression, while the Op2 and Op3
            // states report only their own operand. Any other state adds no result.
            switch (state)
            {
                case LadderValidationStates.InvalidTypeRightOperand:
                    ResultsHelper.AddResult(state, AnalyzingInstruction.RightOperand.ToString(UseSymbols));
                    break;
                case LadderValidationStates.InvalidTypeOp2RightOperand:
                    ResultsHelper.AddResult(state, AnalyzingInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                    break;
                case LadderValidationStates.InvalidTypeOp3RightOperand:
                    ResultsHelper.AddResult(state, AnalyzingInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                    break;
            }
        }
    }
}
