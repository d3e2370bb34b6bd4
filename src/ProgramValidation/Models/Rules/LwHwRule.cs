/*
 * Validates LW and HW conversions, whose right side is a unary expression with exactly one
 * operand. The destination must be a variable or function block of a writable word type. The
 * operand must be a variable or function block of a read-write double word type. The accepted
 * types come from InstructionPatterns when the rule is built, and function-block operands also go
 * through the inherited extension checks. Any invalid-type result then adds one
 * IncompatibleLeftRightOperands to the shared ResultsHelper, which Apply returns.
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
    /// Describes rules that apply to LW and HW instructions
    /// </summary>
    public class LwHwRule : Rule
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
        public LwHwRule()
        {
            // Define the part of instruction implied by default rule
            IsRelevantFor = RuleAbout.Convert;

            // Both lists are filled once from InstructionPatterns at construction and materialized
            // with ToList, so Apply checks against these lists.
            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();

            // Only the destination's types join the inherited _leftOperandAllowed list.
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
            // Any results left in ResultsHelper by the base pass count in the Contains checks
            // below.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // Only a unary expression whose operator is Lw or Hw is checked. Any other right
                // side gets no operand checks here.
                if (binaryInstruction.RightOperand.IsExpression &&
                    !binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Lw || 
                        binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Hw)
                    {
                        // An Lw or Hw expression with zero or several operands also skips the
                        // checks. This count guarantees that First below finds an element.
                        if (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                        {
                            // Left operand must be a writable word variable or function block output
                            if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                                }

                                // A function-block destination is run through
                                // CheckWordExtensionOnly even when its type test above failed.
                                if(binaryInstruction.LeftOperand.IsFunctionBlock)
                                {
                                    CheckWordExtensionOnly(binaryInstruction.LeftOperand, null);
                                }
                            }
                            else
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }

                            // Operand needs to be a double word
                            var op = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                            // The source follows the destination's pattern: anything that is
                            // neither a variable nor a function block is rejected outright.
                            if (op.IsVariable || op.IsFunctionBlock)
                            {
                                if (!Operand2.Contains(op.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(UseSymbols));
                                }

                                if (op.IsFunctionBlock)
                                {
                                    // The source's extension check receives the whole instruction,
                                    // whereas the destination's check above passes null.
                                    CheckDoubleExtensionOnly(op, binaryInstruction);
                                }
                            }
                            else
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(UseSymbols));
                            }
                        }
                    }
                }

                // Operand types must be compatible
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    // This block sits outside the Lw/Hw branch, so invalid-type results from the
                    // base pass alone also lead here. The guard keeps the result to one copy.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                    }
                }
            }

            return ResultsHelper.Results;
        }
        #endregion
    }
}
