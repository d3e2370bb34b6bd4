/*
 * Validates a ladder conversion instruction whose right side is a one-operand degrees-to-radians
 * or radians-to-degrees expression. The left side must be a variable with a writable float type,
 * and the converted operand must be a variable from the float read-write list. The constructor
 * builds both type lists once and adds the left list to the inherited allowed set. Apply runs the
 * base checks first, records one type error per bad side, then adds a single
 * IncompatibleLeftRightOperands entry if either error is present, and returns the accumulated
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class DegRadRule : Rule
    {
        /// <summary>
        /// Float operand types obtained for write access; a variable assigned on the left must have
        /// one of these types.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Float operand types obtained for read-write access; the single operand inside the
        /// conversion expression must have one of these.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public DegRadRule()
        {
            IsRelevantFor = RuleAbout.Convert;

            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            // Adds the write list to the inherited allowed left-operand collection, and also keeps
            // it for the checks in Apply.
            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base checks run first and may already record results in ResultsHelper, which the
            // summary check further down also reads.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction)
            {
                if (!binaryInstruction.IsValidComparison)
                {
                    if (binaryInstruction.RightOperand.IsExpression)
                    {
                        if (!binaryInstruction.RightOperand.Expression.IsBinary)
                        {
                            // Only these two unary operators are checked here; any other right
                            // side skips the operand checks below.
                            if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.DegToRad ||
                                binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.RadToDeg)
                            {
                                // An expression with zero or several operands is not type-checked,
                                // and this guard also keeps First() below from throwing on an
                                // empty list.
                                if (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                                {
                                    // Only a variable is accepted on the left; any other kind of
                                    // operand takes the else branch and is reported.
                                    if (binaryInstruction.LeftOperand.IsVariable)
                                    {
                                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                                        }
                                    }
                                    else
                                    {
                                        // Constants are not allowed
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                                    }

                                    // For example, if the converted operand is a constant,
                                    // InvalidTypeOp2RightOperand is recorded, and the summary
                                    // check then adds IncompatibleLeftRightOperands naming both
                                    // sides.
                                    var firstOp = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                                    if (firstOp.IsVariable)
                                    {
                                        if (!Operand2.Contains(firstOp.OperandType))
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, firstOp.ToString(UseSymbols));
                                        }
                                    }
                                    else
                                    {
                                        // Constants are not allowed
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, firstOp.ToString(UseSymbols));
                                    }
                                }
                            }
                        }
                    }

                    // This sits outside the expression branch, so a type error recorded earlier
                    // still produces the summary entry.
                    if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                        || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                    {
                        // Prevents a second summary entry when one is already in ResultsHelper.
                        if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    }
                }
            }

            return ResultsHelper.Results;
        }
    }
}
