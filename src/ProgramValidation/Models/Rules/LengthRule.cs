/*
 * Checks assignments whose right side is a unary StringLength expression with exactly one
 * argument. The left operand must be a variable or function block whose type is a writable word,
 * and a function block is also passed through CheckWordExtensionOnly. The argument must be a
 * variable of a read-write word-range type. When either side has a type error, one
 * IncompatibleLeftRightOperands result naming both sides is added as well.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class LengthRule : Rule
    {
        protected List<SimpleOperandType> Operand1;
        protected List<SimpleOperandType> Operand2;

        public LengthRule()
        {
            IsRelevantFor = RuleAbout.Arithmetic;
            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(InstructionBuilder.Patterns.ObjectType.Word, InstructionBuilder.Patterns.ObjectAccessType.Write).ToList();
            // Word-range types apply only to the length argument and are not added to the allowed
            // left operands.
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(InstructionBuilder.Patterns.ObjectType.RangeWord, InstructionBuilder.Patterns.ObjectAccessType.ReadWrite).ToList();
            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Requiring exactly one operand here is what lets First() below pick the argument
            // without a count check.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison
                && binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary && binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.StringLength
                && binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)

            {
                // Values and expressions on the left skip the type list and go straight to
                // InvalidTypeLeftOperand.
                if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                {
                    if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(this.UseSymbols));
                    }

                    if (binaryInstruction.LeftOperand.IsFunctionBlock)
                    {
                        // Only function-block left operands get the extension check, with null as
                        // the second argument.
                        CheckWordExtensionOnly(binaryInstruction.LeftOperand, null);
                    }
                }
                else
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(this.UseSymbols));
                }

                // The argument must be a variable; a literal or nested expression fails with
                // InvalidTypeOp2RightOperand.
                ComposedOperand op2 = binaryInstruction.RightOperand.Expression.SingleOperand.First();

                if (op2.IsVariable)
                {
                    if (!Operand2.Contains(op2.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op2.ToString(this.UseSymbols));
                    }
                }
                else
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op2.ToString(this.UseSymbols));
                }

                // The test looks at everything already in ResultsHelper, not only the results
                // added in this method.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    // The guard keeps IncompatibleLeftRightOperands to a single entry when both
                    // sides fail.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { binaryInstruction.LeftOperand.ToString(this.UseSymbols), binaryInstruction.RightOperand.ToString(this.UseSymbols) });
                    }
                }
            }


            return ResultsHelper.Results;
        }
    }
}
