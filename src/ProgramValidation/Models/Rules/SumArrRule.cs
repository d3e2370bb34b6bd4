/*
 * Validates an assignment whose right side sums a single table operand, a double-word or float
 * range, into a left operand. The constructor builds four operand-type lists from
 * InstructionPatterns and registers the writable left types with the inherited
 * _leftOperandAllowed. Apply runs the base checks, then checks each side against those lists, then
 * checks that the target and the table share a numeric kind. Finally it adds an incompatibility
 * state whenever a type error is held. All findings go through the inherited ResultsHelper, whose
 * Results list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class SumArrRule : Rule
    {
         /// <summary>
         /// Writable double-word types accepted on the left; a left operand found here must be
         /// paired with a type from Operand2DWordTable.
         /// </summary>
         protected List<SimpleOperandType> Operand1DWord;
        protected List<SimpleOperandType> Operand1FWord;
        /// <summary>
        /// Read/write double-word range types accepted as the summed operand; Operand2FWordTable is
        /// the float counterpart, and Operand1FWord holds the writable float left types.
        /// </summary>
        protected List<SimpleOperandType> Operand2DWordTable;
        protected List<SimpleOperandType> Operand2FWordTable;

        public SumArrRule()
        {
            IsRelevantFor = RuleAbout.Table;
            Operand1DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand2DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord, ObjectAccessType.ReadWrite).ToList();
            Operand1FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand2FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.ReadWrite).ToList();

            // Both kinds of writable target go into the inherited allowed list, so it covers
            // double-word and float left operands alike.
            _leftOperandAllowed.AddRange(Operand1DWord);
            _leftOperandAllowed.AddRange(Operand1FWord);
        }


        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Only well-formed instructions that are not comparisons are examined; otherwise
            // nothing is added here.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // The operand checks apply only when the right side is a non-binary Sum expression
                // with exactly one operand; any other shape skips straight to the escalation check
                // below, which still sees any states already held.
                if (binaryInstruction.RightOperand.IsExpression
                    && !binaryInstruction.RightOperand.Expression.IsBinary
                    && (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Sum)
                    && binaryInstruction.RightOperand.Expression.SingleOperand.Count==1)
                {

                    if (binaryInstruction.LeftOperand.IsVariable)
                    {
                        // The left operand is rejected only when it is in neither writable list,
                        // so either a double-word or a float target passes this step.
                        if( !Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            if( !Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }

                    // Count was checked to be 1 above, so First is the single summed table
                    // operand.
                    var op = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                    if (op.IsVariable)
                    {
                        // As on the left, the table operand fails only when its type is in neither
                        // range list.
                        if (!Operand2DWordTable.Contains(op.OperandType))
                        {
                            if (!Operand2FWordTable.Contains(op.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(UseSymbols));
                            }
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(UseSymbols));
                    }

                    // Cross-check the kinds: a double-word target needs a double-word table, and a
                    // float target needs a float table. For example, a double-word left with a
                    // float table passes both type checks above but gets
                    // IncompatibleLeftRightOperands here. A type found in Operand1DWord takes the
                    // first branch even if Operand1FWord also holds it.
                    if (binaryInstruction.LeftOperand.IsVariable)
                    {
                        if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            if (op.IsVariable)
                            {
                                if (!Operand2DWordTable.Contains(op.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[]{binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                                }
                            }
                        }
                        else if (Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            if (op.IsVariable)
                            {
                                if (!Operand2FWordTable.Contains(op.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols)});
                                }
                            }
                        }
                    }
                }

                // Any type error also yields one IncompatibleLeftRightOperands entry naming both
                // sides; the Contains guard keeps it from being added a second time when the
                // cross-check already added it.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                    || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                    }
                }
            }


            return ResultsHelper.Results;
        }
    }
}
