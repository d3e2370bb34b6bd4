/*
 * Validates an assignment whose right side is an ASCII-to-integer conversion of a single operand.
 * The constructor sets the accepted target kinds from the word patterns and the accepted source
 * kinds to a memory word or a constant word. Apply runs the base rule and then adds separate type
 * errors for the target and for the converted operand. When either error exists, it adds one
 * combined incompatibility result and returns the accumulated ResultsHelper.Results.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class AsciiToIntRule : Rule
    {

        /// <summary>
        /// Accepted kinds for the assignment target.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Accepted kinds for the converted operand.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public AsciiToIntRule() :
            base()
        {
            this.IsRelevantFor = RuleAbout.Convert;
            // Uses the writable WordWithoutLegacy patterns, so the integer result can only go to
            // those operand kinds.
            this.Operand1 =
                InstructionBuilder.InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.Write).ToList();
            this.Operand2 = new List<SimpleOperandType>
							{
								SimpleOperandType.MemoryWord,
								SimpleOperandType.ConstantWord
							};

            // Shares the target kinds with the inherited list, so base.Apply checks the same set.
            _leftOperandAllowed.AddRange(this.Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Called before the checks so its results count in the final Contains tests.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction
                && !binaryInstruction.IsValidComparison)
            {
                // Requires a unary AsciiToInt expression with exactly one operand. Anything else
                // adds no type errors here.
                if (binaryInstruction.RightOperand.IsExpression
                    && !binaryInstruction.RightOperand.Expression.IsBinary
                    && binaryInstruction.RightOperand.Expression.UnaryExpressionOperator ==
                    UnaryExpressionOperator.AsciiToInt
                    && binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                {
                    if (binaryInstruction.LeftOperand.IsVariable)
                    {
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                    binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        // A non-variable target is rejected without checking its kind.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }
                    // The Count == 1 guard ensures First() has an element.
                    var composedOperand = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                    if (composedOperand.IsVariable)
                    {
                        if (!Operand2.Contains(composedOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                    composedOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        // Non-variable converted operands are always reported as invalid.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                composedOperand.ToString(UseSymbols));
                    }
                }

                // Errors from either this method or the base rule trigger the incompatibility
                // result. The inner Contains check keeps it from being added twice.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                    || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                binaryInstruction.LeftOperand.ToString(UseSymbols),
                                                binaryInstruction.RightOperand.ToString(UseSymbols));
                }
            }
            return ResultsHelper.Results;
        }
    }
}
