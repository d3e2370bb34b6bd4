/*
 * Validates a ladder instruction that assigns a one-operand Dword conversion. The target must be a
 * variable or function block whose type is in the DoubleWord write list, and the source must be a
 * variable or function block from the WordWithoutLegacy read-write list. Function-block targets go
 * through the double extension check, and function-block sources through the word extension check.
 * After the per-side checks, one IncompatibleLeftRightOperands entry is added if either type error
 * is present, and the accumulated results are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class DwordRule : Rule
    {
        /// <summary>
        /// DoubleWord types accepted for the written target; these are also added to the inherited
        /// left-operand set.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// WordWithoutLegacy types accepted for the value being converted.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public DwordRule()
        {
            IsRelevantFor = RuleAbout.Convert;

            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.ReadWrite).ToList();

            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Base checks run first and share ResultsHelper with this rule, so their errors also
            // count toward the summary.
            base.Apply(binaryInstruction);
            if (binaryInstruction.IsValidBinaryInstruction)
            {
                if (!binaryInstruction.IsValidComparison)
                {
                    // The right side must be a unary Dword expression with exactly one operand,
                    // which also guarantees that First() below has an element.
                    if ((binaryInstruction.RightOperand.IsExpression)
                        && !(binaryInstruction.RightOperand.Expression.IsBinary)
                        && (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Dword)
                        && (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1))
                    {
                        // Any operand kind other than a variable or function block, such as a
                        // constant, is reported in the else branch.
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }

                            // A function-block target also goes through CheckDoubleExtensionOnly,
                            // in addition to the type-list test above.
                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                CheckDoubleExtensionOnly(binaryInstruction.LeftOperand);
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // For example, a source whose type is not in the WordWithoutLegacy list
                        // records InvalidTypeOp2RightOperand here.
                        var firstRightOperand = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                        if (firstRightOperand.IsVariable || firstRightOperand.IsFunctionBlock)
                        {
                            if (!Operand2.Contains(firstRightOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, firstRightOperand.ToString(UseSymbols));
                            }
                            // A function-block source is checked with CheckWordExtensionOnly,
                            // matching its word-sized type list.
                            if (firstRightOperand.IsFunctionBlock)
                            {
                                CheckWordExtensionOnly(firstRightOperand);
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, firstRightOperand.ToString(UseSymbols));
                        }
                    }
                    // This runs outside the expression branch, so an earlier type error still
                    // yields the summary entry.
                    if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                        || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                    {
                        // Ensures IncompatibleLeftRightOperands is recorded at most once.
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
