/*
 * Rejects arithmetic instructions that involve a Table function block parameter. IsActive requires
 * a non-comparison instruction whose right operand OperandHelper accepts as a basic arithmetic
 * operation, with a Table parameter among the result and the two expression operands. Execute then
 * checks the result, the first expression operand and the second expression operand in that order.
 * It raises one error for the first operand that resolves to any function block parameter, Table
 * or not. RaiseError pairs each state with the text of the matching operand.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Pto
{
    public class PtoFbMotionTableBasicOperationArithmeticRule : FbRuleBase
    {
        public PtoFbMotionTableBasicOperationArithmeticRule()
        {
            IsRelevantFor = RuleAbout.Arithmetic;
        }

        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Active only when one of the three operands resolves to a parameter named Table; each
            // function block operand is looked at until a Table is found.
            if (base.IsActive(binaryInstruction) && !binaryInstruction.IsValidComparison && OperandHelper.IsBasicOperationArithmetic(binaryInstruction.RightOperand))
            {
                // Holds the latest lookup. Once a Table is found, later lookups are skipped. A
                // non-Table parameter is overwritten only if a later operand is a function block,
                // so a non-Table result left in place makes IsActive return false.
                IFunctionBlockParameterElement fbParameter = null;
                if (binaryInstruction.LeftOperand.IsFunctionBlock)
                {
                    fbParameter = OperandHelper.FindFunctionBlockParameter(binaryInstruction.LeftOperand.FunctionBlock);
                }
                if (!IsTableParameter(fbParameter) && binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                {
                    fbParameter = OperandHelper.FindFunctionBlockParameter(binaryInstruction.RightOperand.Expression.LeftOperand.FunctionBlock);
                }
                if (!IsTableParameter(fbParameter) && binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                {
                    fbParameter = OperandHelper.FindFunctionBlockParameter(binaryInstruction.RightOperand.Expression.RightOperand.FunctionBlock);
                }

                return IsTableParameter(fbParameter);
            }
            return false;
        }

        /// <summary>
        /// Null counts as not Table; the name comparison ignores case.
        /// </summary>
        private static bool IsTableParameter(IFunctionBlockParameterElement fbParameter)
        {
            return fbParameter != null && string.Equals(fbParameter.VisibleName, "Table", System.StringComparison.InvariantCultureIgnoreCase);
        }

        protected override void Execute()
        {
            // The result is a composed operand, while the two expression operands are simple
            // operands.
            ComposedOperand op1 = AnalyzingInstruction.LeftOperand;
            SimpleOperand op2 = AnalyzingInstruction.RightOperand.Expression.LeftOperand;
            SimpleOperand op3 = AnalyzingInstruction.RightOperand.Expression.RightOperand;

            IFunctionBlockParameterElement fb1Parameter = op1.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(op1.FunctionBlock) : null;
            // The result operand is reported with the InvalidTypeRightOperand state, and
            // RaiseError shows the whole right-hand expression as its text.
            if (fb1Parameter != null)
            {
                RaiseError(LadderValidationStates.InvalidTypeRightOperand);
                // Returning after each error limits the instruction to one result. With both the
                // result and op2 as parameters, only the result is reported.
                return;
            }

            IFunctionBlockParameterElement fb2Parameter = op2.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(op2.FunctionBlock) : null;
            if (fb2Parameter != null)
            {
                RaiseError(LadderValidationStates.InvalidTypeOp2RightOperand);
                return;
            }

            IFunctionBlockParameterElement fb3Parameter = op3.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(op3.FunctionBlock) : null;
            if (fb3Parameter != null)
            {
                RaiseError(LadderValidationStates.InvalidTypeOp3RightOperand);
            }
        }

        protected override void RaiseError(LadderValidationStates state)
        {
            // Each state shows a different operand: the whole right-hand expression, its left
            // operand, or its right operand.
            switch (state)
            {
                case LadderValidationStates.InvalidTypeRightOperand:
                    ResultsHelper.AddResult(state, new string[] { AnalyzingInstruction.RightOperand.ToString(UseSymbols) });
                    break;
                case LadderValidationStates.InvalidTypeOp2RightOperand:
                    ResultsHelper.AddResult(state, new string[] { AnalyzingInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols) });
                    break;
                case LadderValidationStates.InvalidTypeOp3RightOperand:
                    ResultsHelper.AddResult(state, new string[] { AnalyzingInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols) });
                    break;
            }
        }
    }
}
