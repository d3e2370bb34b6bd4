/*
 * Validates an assignment whose right side is a ROUND expression by checking the destination word
 * table, the source operand and the rounding count. The constructor builds three allowed-type
 * lists, one for each operand position. Apply runs the base checks, adds its own results to
 * ResultsHelper and returns that helper's list. The checks run in order: destination type and
 * table length, then source type, then the count's type and its range of 1 to 8. A summary
 * incompatibility result follows when the helper holds any of the three type errors.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class RoundRule : Rule
    {
        /// <summary>
        /// Inclusive bounds for the rounding count; a count of 0 or 9 is reported as
        /// ValueOutOfBounds, with these two numbers passed as text.
        /// </summary>
        protected const int MinRoundingNumber = 1;
        protected const int MaxRoundingNumber = 8;
        /// <summary>
        /// Writable word-range types allowed as the destination table.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        protected List<SimpleOperandType> Operand2;
        protected List<SimpleOperandType> Operand3;

        public RoundRule()
        {
            IsRelevantFor = RuleAbout.Convert;

            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.Write).ToList();
            // The value being rounded must be a memory word or constant word variable.
            Operand2 = new List<SimpleOperandType> { SimpleOperandType.MemoryWord, SimpleOperandType.ConstantWord };
            // The rounding count must be a literal, written in decimal or hexadecimal.
            Operand3 = new List<SimpleOperandType> { SimpleOperandType.Integer, SimpleOperandType.Hexadecimal };

            // Copies the destination types into the base class's allowed left-operand list.
            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Comparisons are excluded, so only a valid assignment-style binary instruction
            // reaches the ROUND checks.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                if (binaryInstruction.RightOperand.IsExpression 
                    && binaryInstruction.RightOperand.Expression.IsBinary
                    && binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Round)
                {
                    // A destination that is not a variable, or whose type is not in Operand1, gets
                    // InvalidTypeLeftOperand; the length is checked only after the type is
                    // accepted.
                    if (binaryInstruction.LeftOperand.IsVariable)
                    {
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                        else
                        {
                            // The table length must be exactly 7: a length of 5 adds
                            // InvalidWordTableLength with the variable, the instruction name and
                            // the expected form %MWi:7 as arguments.
                            if (binaryInstruction.LeftOperand.Variable.Length != 7)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidWordTableLength, binaryInstruction.LeftOperand.ToString(UseSymbols), "ROUND", "%MWi:7");
                            }
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }

                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                    {
                        if (!Operand2.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                    }

                    // A count that is not a literal is a type error and gets no range check; a
                    // literal of the wrong type still goes on to the range checks below.
                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                    {
                        if (!Operand3.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }

                        if (binaryInstruction.RightOperand.Expression.RightOperand.Value.IsHexadecimal)
                        {
                            var hexadecimal = binaryInstruction.RightOperand.Expression.RightOperand.Value;
                            if (hexadecimal.IsHexadecimal)
                            {
                                short shortValue;
                                int intValue;

                                // The hexadecimal text is first read as a 16-bit value, and only
                                // if that conversion fails is it read as a 32-bit value, so it is
                                // range-checked at most once; if both conversions fail, no range
                                // result is added here.
                                if (HexaHelper.HexaToInt(hexadecimal.Hexadecimal, out shortValue))
                                {
                                    if (shortValue < MinRoundingNumber || shortValue > MaxRoundingNumber)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                            binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols),
                                            MinRoundingNumber.ToString(), MaxRoundingNumber.ToString());
                                    }

                                }
                                else if (HexaHelper.HexaToDInt(hexadecimal.Hexadecimal, out intValue))
                                {
                                    if( intValue < MinRoundingNumber || intValue > MaxRoundingNumber)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                            binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols),
                                            MinRoundingNumber.ToString(), MaxRoundingNumber.ToString());
                                    }
                                }
                            }
                        }

                        // Decimal literals are range-checked directly: 3 passes, while 12 adds
                        // ValueOutOfBounds with the operand text and the bounds "1" and "8".
                        if (binaryInstruction.RightOperand.Expression.RightOperand.Value.IsInteger)
                        {
                            var rightOperand = binaryInstruction.RightOperand.Expression.RightOperand.Value.Integer;
                            if (rightOperand < MinRoundingNumber || rightOperand > MaxRoundingNumber)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                    binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols),
                                    MinRoundingNumber.ToString(), MaxRoundingNumber.ToString());
                            }
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                    }
                }

                // This block sits outside the ROUND test, so it runs for every valid
                // non-comparison binary instruction and reacts to any of the three type errors
                // already in the helper, whichever step added them.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                    ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand) ||
                    ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                {
                    // The guard keeps the summary to a single entry, which names the whole left
                    // and right operands.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                            binaryInstruction.LeftOperand.ToString(UseSymbols),
                            binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
            }
            return ResultsHelper.Results;
        }

    }
}
