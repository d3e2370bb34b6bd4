/*
 * Validates a table lookup assignment whose right side is an Interpolate binary expression. The
 * destination must be a memory word variable, and the expression's first operand a float memory
 * word variable. Its second operand must be a memory word, a constant word or an integer, and a
 * literal integer must also be even and at least MinOp3. Apply runs the base pass first, then adds
 * results to the shared ResultsHelper. It finishes by deriving incompatibility results from the
 * invalid-type results already recorded, adding each at most once.
 */
#region Using Directives

using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Describes rules that apply to LKUP instructions
    /// </summary>
    public class LkupRule : Rule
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
        /// <summary>
        /// Define allowed objects for operand 3
        /// </summary>
        protected List<SimpleOperandType> Operand3;
        /// <summary>
        /// Syntax constraint: The Array has a minimum of six elements (2, 4, 6...)
        /// </summary>
        protected readonly int MinOp3 = 6;
        #endregion

        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        public LkupRule()
        {
            // Define the part of instruction implied by default rule
            IsRelevantFor = RuleAbout.Table;

            // Each list holds the operand types accepted at one position. Apply tests membership
            // with Contains, so order does not matter, and adding a type here widens that
            // position's check.
            Operand1 = new List<SimpleOperandType>();
            Operand1.Add(SimpleOperandType.MemoryWord);

            Operand2 = new List<SimpleOperandType>();
            Operand2.Add(SimpleOperandType.MemoryFloatWord);

            Operand3 = new List<SimpleOperandType>();
            Operand3.Add(SimpleOperandType.MemoryWord);
            Operand3.Add(SimpleOperandType.ConstantWord);
            Operand3.Add(SimpleOperandType.Integer);

            // Only the destination's types go into the inherited _leftOperandAllowed list.
            // Operands two and three are checked solely by Apply below.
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

            // Any results left in ResultsHelper by the base pass also count in the Contains checks
            // further down.
            base.Apply(binaryInstruction);

            // Only well-formed non-comparison instructions are checked. For anything else the
            // method returns whatever ResultsHelper already holds.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // Only an Interpolate binary expression is checked operand by operand. Any other
                // right side goes straight to the final incompatibility check.
                if (binaryInstruction.RightOperand.IsExpression && 
                    binaryInstruction.RightOperand.Expression.IsBinary && 
                    binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Interpolate)
                {
                    // A destination that is not a variable fails whatever its type. A variable
                    // fails unless its type is MemoryWord.
                    if (binaryInstruction.LeftOperand.IsVariable)
                    {
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }

                    // Right operand must be %MF
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                    {
                        // The expression's first operand follows the same pattern: it must be a
                        // variable whose type is MemoryFloatWord.
                        if (!Operand2.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                    }

                    // Operand 3 must be a memory word, a constant word or an integer value
                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable || binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                    {
                        // The third operand may be a variable or a literal value, and either kind
                        // must have a type in Operand3. Any other kind is rejected by the else
                        // branch.
                        if (!Operand3.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }

                        // Integer literals get two further, independent checks, so one value can
                        // raise both results. For example, 5 is odd and below 6, giving
                        // ValueNotEven and ValueOutOfMinBound. 4 fails only the minimum, and 8
                        // passes both.
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue &&
                            binaryInstruction.RightOperand.Expression.RightOperand.Value.IsInteger)
                        {
                            double valAsDouble = binaryInstruction.RightOperand.Expression.RightOperand.Value.Integer;
                            // For a negative odd value the remainder is -1, which also differs
                            // from zero, so -3 is flagged as odd as well.
                            if (valAsDouble % 2 != 0) // this implies the value is odd
                            {
                                ResultsHelper.AddResult(LadderValidationStates.ValueNotEven, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                            }

                            if (valAsDouble < MinOp3)
                            {
                                // The bound result carries two arguments, the operand text and the
                                // minimum, for example "4" and "6".
                                ResultsHelper.AddResult(LadderValidationStates.ValueOutOfMinBound, new string[] { binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols), MinOp3.ToString() });
                            }
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                    }

                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                    {
                        // Every literal third operand, integer or not, also goes through the
                        // inherited CheckInteger after the type checks above.
                        CheckInteger(binaryInstruction.RightOperand.Expression.RightOperand, null);
                    }

                    // Operand types must be compatible
                    if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                    {
                        // A type failure on either right operand adds
                        // IncompatibleRightRightOperands naming both expression operands. The
                        // Contains guard stops a second copy if that result is already present.
                        if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleRightRightOperands))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands, new string[] { binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols) });
                        }
                    }
                }

                // Operand types must be compatible
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                {
                    // This runs for every checked instruction, interpolation or not. Any of the
                    // three invalid-type results leads to a single IncompatibleLeftRightOperands
                    // naming the destination and the whole right side. So a bad operand 2 yields
                    // its own type result plus both incompatibility results.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                    }
                }
            }

            // Returns the helper's accumulated list, which includes anything the base pass added.
            return ResultsHelper.Results;
        }
        #endregion
    }
}
