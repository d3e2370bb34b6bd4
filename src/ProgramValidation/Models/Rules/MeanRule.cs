/*
 * Validates MEAN assignments, whose right side is a unary Mean expression with exactly one
 * operand. The destination must be a variable of a writable float type, and the operand a variable
 * of a read-write float range type. Both lists come from InstructionPatterns. Unlike LW and HW,
 * function blocks are not accepted in either position. Type failures add results to the shared
 * ResultsHelper, and any of them adds one IncompatibleLeftRightOperands.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Describes rules that apply to MEAN instructions
    /// </summary>
    public class MeanRule : Rule
    {
        #region Properties

        /// <summary>
        /// Define allowed objects for operand 1
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Define allowed objects for operand 2
        /// </summary>
        protected List<SimpleOperandType> Operand2;
        #endregion

        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        public MeanRule()
        {
            // Define the part of instruction implied by default rule
            IsRelevantFor = RuleAbout.Table;

            // Type lists come from InstructionPatterns once, at construction. The destination list
            // also seeds the inherited _leftOperandAllowed.
            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.ReadWrite).ToList();

            _leftOperandAllowed.AddRange(Operand1);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Generic rule's applicator.
        /// </summary>
        /// <param name="binaryInstruction">The instruction to which the rule is applied</param>
        /// <returns>Results of rule's apply.</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Results from the base pass stay in ResultsHelper and are seen by the Contains checks
            // below.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                if (binaryInstruction.RightOperand.IsExpression &&
                    !binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    // Operator and operand count are tested together, so a Mean with zero or
                    // several operands gets no operand checks. A count of one guarantees that
                    // First below finds an element.
                    if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Mean &&
                        binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                    {
                        // Left operand must be %MF
                        if (binaryInstruction.LeftOperand.IsVariable)
                        {
                            // A variable destination fails unless its type is in Operand1. Any
                            // non-variable destination, function blocks included, fails in the
                            // else branch.
                            if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // Operand 2 needs to be %MFR
                        var op = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                        // The operand follows the same rule against Operand2, so a function block
                        // or literal here is rejected.
                        if (op.IsVariable)
                        {
                            if (!Operand2.Contains(op.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(UseSymbols));
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(UseSymbols));
                        }
                    }
                }

                // Operand types must be compatible
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    // This check sits outside the Mean branch, so an invalid-type result from any
                    // earlier step adds one IncompatibleLeftRightOperands naming both sides.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                    }
                }
            }

            // Returns the accumulated list, including any base-pass results.
            return ResultsHelper.Results;
        }
        #endregion
    }
}
