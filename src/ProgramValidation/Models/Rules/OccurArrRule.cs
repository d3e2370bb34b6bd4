/*
 * Validates an occurrences assignment of the form destination := Occurrences(table, value). The
 * destination must be a writable word type. The table operand must be a double-word range or a
 * float range, and the value must be a double word or a float. Beyond the individual type checks,
 * the table and the value must match in kind: a double-word table needs a double-word value and a
 * float table a float value. Errors go into ResultsHelper. If any invalid-type error is present at
 * the end, a single left/right incompatibility entry is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Rule for the occurrences table instruction. Its five type lists are fixed in the constructor
    /// and only read by Apply.
    /// </summary>
    public class OccurArrRule : Rule
    {
        /// <summary>
        /// Writable word types, excluding legacy ones, accepted as the destination that receives
        /// the count.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Double-word range types accepted as the searched table. Membership here later decides
        /// which value list the third operand must match.
        /// </summary>
        protected List<SimpleOperandType> Operand2DWordTable;
        /// <summary>
        /// Float range types accepted as the searched table. They pair with Operand3FWordTable in
        /// the cross-check.
        /// </summary>
        protected List<SimpleOperandType> Operand2FWordTable;
        /// <summary>
        /// Double-word types accepted as the searched value when the table is a double-word range.
        /// </summary>
        protected List<SimpleOperandType> Operand3DWordTable;
        /// <summary>
        /// Float types accepted as the searched value when the table is a float range.
        /// </summary>
        protected List<SimpleOperandType> Operand3FWordTable;
 
        /// <summary>
        /// Builds the five lists from InstructionPatterns. Only the destination list is registered
        /// with the base class.
        /// </summary>
        public OccurArrRule()
        {
            // Marks the rule as a table rule.
            IsRelevantFor = RuleAbout.Table;
            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy,
                                                                    ObjectAccessType.Write).ToList();
            Operand2DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord,
                                                                    ObjectAccessType.ReadWrite).ToList();
            Operand2FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat,
                                                                    ObjectAccessType.ReadWrite).ToList();
            Operand3DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord,
                                                                    ObjectAccessType.ReadWrite).ToList();
            Operand3FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float,
                                                                    ObjectAccessType.ReadWrite).ToList();
            // Only Operand1 goes into the inherited _leftOperandAllowed list. The table and value
            // lists stay local.
            _leftOperandAllowed.AddRange(Operand1);
        }

        /// <summary>
        /// Apply the scheme OccurArr
        /// </summary>
        /// <param name="binaryInstruction">the binary instruction to evaluate</param>
        /// <returns>the list of errors</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base checks run first, and their return value is discarded in favour of
            // ResultsHelper.Results.
            base.Apply(binaryInstruction);
            // Invalid or comparison instructions skip every check and return whatever
            // ResultsHelper already holds.
            if (binaryInstruction.IsValidBinaryInstruction && binaryInstruction.IsValidComparison == false)
            {
                // Operand checks need a binary expression whose operator is Occurrences. If the
                // right side has any other shape, they are skipped, but the compatibility block
                // still runs.
                if (binaryInstruction.RightOperand.IsExpression
                    && binaryInstruction.RightOperand.Expression.IsBinary 
                    && binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Occurrences)
                {

                    // Check LeftOperand       
                    if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                    {
                        // The destination type must be in Operand1, whether the destination is a
                        // variable or a function block.
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                    binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                        // Word extension
                        if (binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // Function-block destinations get the word-extension check even when
                            // their type was already rejected.
                            CheckWordExtensionOnly(binaryInstruction.LeftOperand, null);
                        }
                    }
                    else
                    {
                        // A destination that is neither a variable nor a function block is
                        // rejected without a type lookup.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }

                    // Check Operand2       
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                    {
                        // The table passes if its type is in either range list. Which list matched
                        // is decided again in the cross-check below.
                        if (!Operand2DWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) &&
                            !Operand2FWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        {
                            // A variable table whose type is in neither range list is rejected.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        // Unlike the destination, a function block is not accepted as the table.
                        // Any non-variable table is rejected here.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                    }

                    // Check Operand3
                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable)
                    {
                        // The value passes if its type is in either value list, whatever kind the
                        // table is. The table/value pairing is checked separately below.
                        if (!Operand3DWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType) &&
                            !Operand3FWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            // A variable value whose type is in neither list is rejected.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand,
                                                binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        // As with the table, any value that is not a variable is rejected,
                        // function blocks included.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand,
                                                binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                    }

                    // Check Compatibility between Op2 and Op3
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                    {
                        // The cross-check runs only for a variable table. A table already reported
                        // as invalid, or one in neither range list, adds no pairing error.
                        if (Operand2DWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        {
                            // A non-variable value is skipped here because it already received
                            // InvalidTypeOp3RightOperand above.
                            if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable &&
                                !Operand3DWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                            {
                                // Example: a double-word range table with a float variable passes
                                // the check above because the float list contains it. It fails
                                // here because the double-word value list does not, so
                                // IncompatibleRightRightOperands is recorded.
                                ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands,
                                                    new[] { binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols) });
                            }
                        }
                        else if (Operand2FWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        {
                            // The mirror case: a float range table needs a value from the float
                            // list.
                            if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable &&
                                !Operand3FWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                            {
                                // A value type found in neither list gets both
                                // InvalidTypeOp3RightOperand and this pairing error.
                                ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands,
                                                    new[] { binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols) });
                            }

                        }
                    }
                }

                //Check Compatibility between Left and Right
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                     || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand)
                     || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                {
                    // IncompatibleRightRightOperands is not one of the three triggers, so a pure
                    // pairing mismatch adds no left/right incompatibility. The guard keeps that
                    // entry to a single copy.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                new[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                };
            }

            // Returns every result accumulated in ResultsHelper during the call.
            return ResultsHelper.Results;
        }
    }
}
