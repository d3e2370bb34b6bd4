/*
 * Validates unary instructions whose single operand is a Sort expression, adding results to
 * ResultsHelper and returning the accumulated list. The constructor builds the allowed types once:
 * read-write word types without legacy types for the left operand, and write-capable double-word
 * or float range types for the array on the right. Apply checks the type of each side and runs the
 * base integer checks on a literal left operand. It adds one incompatible-operands summary when
 * either type error is present.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class SortArrRule : Rule
    {
        /// <summary>
        /// Types accepted for the sort's left operand, which may be a variable or a literal.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Range types accepted for the array being sorted; a range of either double words or
        /// floats is allowed.
        /// </summary>
        protected List<SimpleOperandType> Operand2DWordTable;
        protected List<SimpleOperandType> Operand2FWordTable;

        public SortArrRule()
        {
            IsRelevantFor = RuleAbout.Table;
            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.ReadWrite).ToList();
            Operand2DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord, ObjectAccessType.Write).ToList();
            Operand2FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.Write).ToList();

            // Only the word types are added to the inherited _leftOperandAllowed list.
            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Only unary instructions whose operand is a binary Sort expression are checked; for
            // any other instruction this method adds nothing.
            if (binaryInstruction.IsValidUnaryInstruction && binaryInstruction.SingleOperand.IsExpression && binaryInstruction.SingleOperand.Expression.IsBinary &&
                binaryInstruction.SingleOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Sort)
            {
                //Left operand (value)
                if (binaryInstruction.SingleOperand.Expression.LeftOperand.IsVariable || binaryInstruction.SingleOperand.Expression.LeftOperand.IsValue)
                {
                    // A literal left operand is accepted only if its operand type appears in the
                    // word list.
                    if (!Operand1.Contains(binaryInstruction.SingleOperand.Expression.LeftOperand.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                binaryInstruction.SingleOperand.Expression.LeftOperand.ToString(UseSymbols));
                    }
                }
                else
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                            binaryInstruction.SingleOperand.Expression.LeftOperand.ToString(UseSymbols));
                }
                //Right Operand (Array of DWORD, REAL)
                if (binaryInstruction.SingleOperand.Expression.RightOperand.IsVariable)
                {
                    // The array may be a range of either width; it is a type error only when its
                    // type is in neither list.
                    if (!(Operand2DWordTable.Contains(binaryInstruction.SingleOperand.Expression.RightOperand.OperandType) ||
                          Operand2FWordTable.Contains(binaryInstruction.SingleOperand.Expression.RightOperand.OperandType)))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand,
                                                binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols));
                    }
                }
                else
                {
                    // A literal or an expression in place of the array is rejected.
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand,
                                            binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols));
                }

                //Check constant values
                if (binaryInstruction.SingleOperand.Expression.LeftOperand.IsValue)
                {
                    // A literal here goes through the 16-bit integer and hexadecimal checks, not
                    // the double-integer ones.
                    CheckInteger(binaryInstruction.SingleOperand.Expression.LeftOperand, null);
                    CheckHexaInteger(binaryInstruction.SingleOperand.Expression.LeftOperand);
                }
                // The summary result is added at most once, and only when either type error is
                // present among the results held at this point.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                    ResultsHelper.Contains(LadderValidationStates.InvalidTypeRightOperand))
                {
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                 binaryInstruction.SingleOperand.Expression.LeftOperand.ToString(UseSymbols),
                                                 binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols));
                    }
                }
            }
            return ResultsHelper.Results;
        }
    }
}
