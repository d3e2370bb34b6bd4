/*
 * Validates a rotate-left or rotate-right expression written as the single operand of a unary
 * table instruction. The constructor fills the allowed operand-type lists from InstructionPatterns
 * once, and Apply runs the base checks first, then adds its own results to ResultsHelper and
 * returns that helper's Results list. The left operand, right operand and literal value checks run
 * in sequence. A summary incompatibility result is added last when the helper holds an invalid
 * left or right operand type result.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class RolRorArrRule : Rule
    {
        /// <summary>
        /// Word types allowed in the rotate expression's left position; they need read-write
        /// access, and legacy word types are left out by the pattern query.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Double-word range types that may be written by the instruction; together with the float
        /// list it forms the allowed right-hand set.
        /// </summary>
        protected List<SimpleOperandType> Operand2DWordTable;
        protected List<SimpleOperandType> Operand2FWordTable;

        public RolRorArrRule()
        {
            IsRelevantFor = RuleAbout.Table;
            
            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.ReadWrite).ToList();
            Operand2DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord, ObjectAccessType.Write).ToList();
            Operand2FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.Write).ToList();

            // Copies the word types into the base class's allowed left-operand list, which this
            // class does not read itself.
            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Base checks run first and may already place results in ResultsHelper, so the
            // Contains tests at the end see those results too.
            base.Apply(binaryInstruction);

            // Only a valid unary instruction whose single operand is a binary expression is
            // inspected; anything else returns with no results added by this method.
            if (binaryInstruction.IsValidUnaryInstruction &&
                binaryInstruction.SingleOperand.IsExpression && binaryInstruction.SingleOperand.Expression.IsBinary)
            {
                if (binaryInstruction.SingleOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.RotateLeft ||
                    binaryInstruction.SingleOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.RotateRight)
                {

                    // A variable or a literal value is accepted on the left if its type is in
                    // Operand1; any other operand form is reported as an invalid left type
                    // outright.
                    if (binaryInstruction.SingleOperand.Expression.LeftOperand.IsVariable ||
                        binaryInstruction.SingleOperand.Expression.LeftOperand.IsValue)
                    {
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

                    // The right operand must be a variable whose type is in either the double-word
                    // or the float table list; a literal or any other form fails at once.
                    if (binaryInstruction.SingleOperand.Expression.RightOperand.IsVariable)
                    {
                        if (!Operand2DWordTable.Contains(binaryInstruction.SingleOperand.Expression.RightOperand.OperandType) &&
                             !Operand2FWordTable.Contains(binaryInstruction.SingleOperand.Expression.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand,
                                binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand,
                            binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols));
                    }

                    // Literal left operands also get the shared integer and hexadecimal checks, on
                    // top of the type check above.
                    if (binaryInstruction.SingleOperand.Expression.LeftOperand.IsValue)
                    {
                        CheckInteger(binaryInstruction.SingleOperand.Expression.LeftOperand, null);
                        CheckHexaInteger(binaryInstruction.SingleOperand.Expression.LeftOperand);
                    }

                    // One summary result covers any type failure; the Contains guard keeps it from
                    // being added a second time if it is already in the helper.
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
            }

            return ResultsHelper.Results;
        }
    }
}
