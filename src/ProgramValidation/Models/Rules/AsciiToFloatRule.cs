/*
 * Validates an assignment whose right side is an ASCII-to-float conversion of a single operand.
 * The constructor fixes the accepted operand kinds and adds the target kinds to the inherited
 * _leftOperandAllowed list. Apply runs the base rule and then records a type error for a bad
 * target or a bad converted operand. If either error is present, it also records one
 * incompatibility result. All results collect in ResultsHelper, whose Results list is returned.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class AsciiToFloatRule : Rule
    {

        /// <summary>
        /// Accepted kinds for the assignment target.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Accepted kinds for the one operand inside the conversion.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public AsciiToFloatRule() :
            base()
        {
            this.IsRelevantFor = RuleAbout.Convert;
            // Taken from the instruction patterns for float objects with write access, so only
            // kinds that can receive a float result qualify.
            this.Operand1 =
                InstructionBuilder.InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            this.Operand2 = new List<SimpleOperandType>
							{
								SimpleOperandType.MemoryWord,
								SimpleOperandType.ConstantWord
							};

            // Copies the target kinds into the inherited list, so the base rule works from the
            // same set as this class.
            _leftOperandAllowed.AddRange(this.Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Runs first, so any results the base rule adds are already in ResultsHelper when the
            // Contains checks below look for errors.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction
                && !binaryInstruction.IsValidComparison)
            {
                // Only a non-binary expression with the AsciiToFloat operator and exactly one
                // operand is checked. Any other right side skips to the final incompatibility
                // check.
                if (binaryInstruction.RightOperand.IsExpression
                    && !binaryInstruction.RightOperand.Expression.IsBinary
                    && binaryInstruction.RightOperand.Expression.UnaryExpressionOperator ==
                    UnaryExpressionOperator.AsciiToFloat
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
                        // A target that is not a variable is always reported as an invalid left
                        // operand.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }
                    // First() cannot fail here because the guard above requires exactly one
                    // operand.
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
                        // A converted operand that is not a variable is always reported, whatever
                        // its kind.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                composedOperand.ToString(UseSymbols));
                    }
                }

                // Also fires for matching errors added by base.Apply. The Contains guard keeps the
                // incompatibility to one entry. For example, a bad target and a bad operand give
                // two type results plus one incompatibility result that carries both operand
                // strings.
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
