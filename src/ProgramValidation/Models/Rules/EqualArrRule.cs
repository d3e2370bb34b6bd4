/*
 * Validates a table instruction that assigns the result of an Equal comparison between two ranges.
 * The left side must be a variable from the WordWithoutLegacy write list, or a function block
 * passing the word extension check. Each compared operand must be a variable whose type is in
 * either the RangeDoubleWord or the RangeFloat read-write list. When both compared operands are
 * variables, the rule also rejects mixing a DoubleWord range with a non-DoubleWord one, or a Float
 * range with a non-Float one, and requires equal lengths when both are ranges. Any of the three
 * per-operand type errors adds one IncompatibleLeftRightOperands summary, and the accumulated
 * results are returned.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class EqualArrRule : Rule
    {
        /// <summary>
        /// Word types accepted for the written result of the comparison.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// RangeDoubleWord types accepted for either compared operand.
        /// </summary>
        protected List<SimpleOperandType> Operand2And3DWordTable;
        /// <summary>
        /// RangeFloat types accepted for either compared operand; an operand passes the type test
        /// if its type is in this list or the DoubleWord one.
        /// </summary>
        protected List<SimpleOperandType> Operand2And3FWordTable;

        public EqualArrRule()
        {
            // Marks the rule as relevant to table instructions, unlike the conversion rules.
            IsRelevantFor = RuleAbout.Table;

            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.Write).ToList();
            Operand2And3DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord, ObjectAccessType.ReadWrite).ToList();
            Operand2And3FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.ReadWrite).ToList();

            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Base checks run first and may already fill ResultsHelper, which the final summary
            // test reads.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction)
            {
                if (!binaryInstruction.IsValidComparison)
                {
                    // Only a binary Equal expression is checked; any other right side skips
                    // straight to the summary test.
                    if ((binaryInstruction.RightOperand.IsExpression)
                        && (binaryInstruction.RightOperand.Expression.IsBinary)
                        && (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Equal))
                    {
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // Only a variable's type is checked against the word list; a function
                            // block is checked only through CheckWordExtensionOnly.
                            if (binaryInstruction.LeftOperand.IsVariable)
                            {
                                if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                                }
                            }
                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                CheckWordExtensionOnly(binaryInstruction.LeftOperand);
                            }
                        }
                        else
                        {
                            // Any left operand that is neither a variable nor a function block,
                            // such as a constant, is reported.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // The first compared operand must be a variable, and a constant is
                        // reported as InvalidTypeOp2RightOperand.
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                        {
                            if (!Operand2And3DWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType)
                                && !Operand2And3FWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                        }

                        // The second compared operand follows the same test but reports
                        // InvalidTypeOp3RightOperand, so each side is reported separately.
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable)
                        {
                            if (!Operand2And3DWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType)
                                && !Operand2And3FWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }

                        // The pairing checks need both operands to be variables, because they read
                        // OperandType and Variable from each.
                        if ((binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                            && (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable))
                        {
                            // Mixing is detected by exactly one side being in the DoubleWord list.
                            // For example, a DoubleWord range compared with a Float range matches
                            // here, and only one IncompatibleRightRightOperands entry is added
                            // because the Float test is an else-if.
                            if ((Operand2And3DWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType)
                                && !Operand2And3DWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                                || (!Operand2And3DWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType)
                                && Operand2And3DWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType)))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                            }
                            else if ((Operand2And3FWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType)
                                && !Operand2And3FWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                                || (!Operand2And3FWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType)
                                && Operand2And3FWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType)))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                            }

                            // The length test runs whether or not the types matched; for example,
                            // ranges of lengths 4 and 5 add InvalidEqualArrLengthRanges, and equal
                            // lengths add nothing.
                            if (binaryInstruction.RightOperand.Expression.LeftOperand.Variable.IsRange && binaryInstruction.RightOperand.Expression.RightOperand.Variable.IsRange)
                            {
                                if (binaryInstruction.RightOperand.Expression.LeftOperand.Variable.Length != binaryInstruction.RightOperand.Expression.RightOperand.Variable.Length)
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidEqualArrLengthRanges, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                                }
                            }
                        }
                    }
                    // Includes the Op3 error as well, so a bad type on any of the three operands
                    // yields the summary.
                    if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                        || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand)
                        || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                    {
                        // Adds the summary at most once, even when several operands failed.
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
