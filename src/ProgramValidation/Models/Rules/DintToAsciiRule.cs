/*
 * Validates an assignment whose right side is the unary DINT-to-ASCII conversion of one operand.
 * The destination must be a variable of a writable word-range type whose Length is exactly 6. The
 * source must be a double-word variable or function block, and a function block is further limited
 * to double extensions. Failures are added to ResultsHelper with separate codes, and any
 * invalid-type result then adds one IncompatibleLeftRightOperands result. Apply returns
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
    public class DintToAsciiRule : Rule
    {
        /// <summary>
        /// Destination types are the word ranges that can be written.
        /// </summary>
        protected List<SimpleOperandType> Operand1 = InstructionPatterns
           .GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.Write)
           .ToList();

        /// <summary>
        /// Source types are double words with read/write access; a function block must match these
        /// as well.
        /// </summary>
        protected List<SimpleOperandType> Operand2 = InstructionPatterns
          .GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite)
          .ToList();

        public DintToAsciiRule()
        {
            IsRelevantFor = RuleAbout.Convert;
            // Only the destination types are shared with the base class through
            // _leftOperandAllowed.
            _leftOperandAllowed.AddRange(Operand1);
        }
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // Matches a unary DIntToAscii expression with exactly one operand. The count test
                // also keeps First below from running on an empty list.
                if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary &&
                    binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.DIntToAscii
                    &&
                    binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1
                    )
                {
                    if (binaryInstruction.LeftOperand.IsVariable)
                    {
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                        else if (binaryInstruction.LeftOperand.Variable.Length != 6)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidDintToAsciiIndex, binaryInstruction.LeftOperand.ToString(UseSymbols), "DINT_TO_ASCII", "%MWi:6");
                        }
                    }
                    else
                    {
                        // A function block or constant is never accepted as the destination here.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }


                    // Despite its name, this holds the conversion's only operand, not the
                    // instruction's left side.
                    ComposedOperand leftOperand = binaryInstruction.RightOperand.Expression.SingleOperand.First<ComposedOperand>();
                    if (leftOperand.IsVariable || leftOperand.IsFunctionBlock)
                    {
                        if (!Operand2.Contains(leftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, leftOperand.ToString(UseSymbols));
                        }

                        // A function block source is checked for type first and is then also
                        // limited to double extensions by the base helper.
                        if (leftOperand.IsFunctionBlock)
                        {
                            CheckDoubleExtensionOnly(leftOperand);
                        }

                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, leftOperand.ToString(UseSymbols));
                    }
                }



                // This summary sits outside the match block, so it reacts to any invalid-type
                // result already in ResultsHelper. The guard prevents a second
                // IncompatibleLeftRightOperands.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols),
                            binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
            }
            return ResultsHelper.Results;
        }
    }
}
