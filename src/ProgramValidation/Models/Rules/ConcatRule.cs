/*
 * Validates an assignment whose right side is a binary string concatenation of two word tables.
 * The destination must be a variable of a writable word-range type, and each joined operand must
 * be a variable of a read/write word-range type. Each failure adds its own code to ResultsHelper:
 * left, second or third operand. If any of these failed, one IncompatibleLeftRightOperands result
 * naming both sides is added. The rule is filed under RuleAbout.Table and returns
 * ResultsHelper.Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class ConcatRule : Rule
    {
        /// <summary>
        /// Destination types are the word ranges that can be written.
        /// </summary>
        protected List<SimpleOperandType> Operand1 =InstructionPatterns
            .GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.Write)
            .ToList();
        /// <summary>
        /// Allowed types for the first joined operand. It is built the same way as Operand3, so
        /// both inputs accept the same types but report under different result codes.
        /// </summary>
        protected List<SimpleOperandType> Operand2 = InstructionPatterns
            .GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.ReadWrite)
            .ToList();

        protected List<SimpleOperandType> Operand3 = InstructionPatterns
            .GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.ReadWrite)
            .ToList();
        public ConcatRule()
        {
            IsRelevantFor = RuleAbout.Table;
            // Only the destination list goes to the base class's _leftOperandAllowed; the two
            // input lists stay local to Apply.
            _leftOperandAllowed.AddRange(Operand1);
        }
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Checks run only for a valid binary instruction that is not a comparison; otherwise
            // the results are returned unchanged.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // Requires a binary expression whose operator is StringConcat. Its LeftOperand and
                // RightOperand are the two tables being joined.
                if (binaryInstruction.RightOperand.IsExpression && 
                    binaryInstruction.RightOperand.Expression.IsBinary && 
                    binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.StringConcat)
                {
                    //Test de l'op gauche
                    if (binaryInstruction.LeftOperand.IsVariable)
                    {
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        // Any non-variable destination is rejected, including a function block.
                        // The conversion rules accept function blocks, but this rule does not.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }

                    //test le 2 et le 3 sont variable et sont des word table
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                    {
                        // A variable first input fails only when its type is outside Operand2. A
                        // non-variable always fails with the same code.
                        if(!Operand2.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                    }

                    // The second joined input reports under the Op3 code, because the destination
                    // counts as operand 1.
                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable)
                    {
                        if (!Operand3.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                    }

                    // Unlike the conversion rules, this summary is inside the StringConcat block,
                    // so it fires only when this instruction matched. The guard keeps
                    // IncompatibleLeftRightOperands from being added a second time.
                    if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand)
                        || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                    {
                        if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols),
                                binaryInstruction.RightOperand.ToString(UseSymbols));

                        }
                    }
                }
            }
            return ResultsHelper.Results;
        }
    }
}
