/*
 * Checks assignments whose right side is a single-operand Trunc expression: the destination must
 * be a writable double-word or float variable, and the source a readable float variable or
 * literal. The constructor builds both kind lists and adds the destination list to the inherited
 * allowed-left list. Apply filters the instruction, checks each side, passes literal sources to
 * CheckFloat, and adds a generic incompatibility result when either side had an invalid type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using ObjectType = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    [Description("{$ValidationRule.TruncRule}")]
    public class TruncRule : Rule
    {
        /// <summary>
        /// Destination kinds: double-word and float operands allowed with write access, merged into
        /// one list.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Source kinds: only float operands allowed with read-write access, so a word or
        /// double-word source is rejected.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public TruncRule()
        {
            IsRelevantFor = RuleAbout.Arithmetic;

            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand1.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList());
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Only plain assignments whose right side is a non-binary Trunc expression with
            // exactly one operand are checked; the one-operand test keeps First() below safe.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison && binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary && binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Trunc && binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
            {
                // Left operand
                if (binaryInstruction.LeftOperand.IsVariable)
                {
                    // Type
                    if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                    {
                        // Only variables are accepted as destinations, and their kind must be in
                        // the merged destination list.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }
                }
                else
                {
                    // Function blocks, literals and expressions all land here, because only a
                    // variable may be the destination.
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                }

                ComposedOperand operand2 = binaryInstruction.RightOperand.Expression.SingleOperand.First();

                if (operand2.IsVariable || operand2.IsValue)
                {
                    // Type
                    if (!Operand2.Contains(operand2.OperandType))
                    {
                        // A source variable or literal must have a float kind.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand2.ToString(UseSymbols));
                    }
                }
                else
                {
                    // Function blocks and expressions are rejected as sources.
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand2.ToString(UseSymbols));
                }

                // Value validity
                if (operand2.IsValue)
                {
                    // This runs for every literal source, even one already reported with an
                    // invalid type above.
                    CheckFloat(operand2);
                }

                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    // A type error on either side also gives one generic incompatibility result,
                    // which is skipped if one is already recorded.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands)) ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                }
            }

            return ResultsHelper.Results;
        }
    }
}
