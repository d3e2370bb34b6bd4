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
    /// Describes rules that apply to MIN/MAX of arrays instructions
    /// </summary>
    public class MinMaxArrRule : Rule
    {
        #region Properties

        /// <summary>
        /// Define allowed objects for operand 1 of type DWORD
        /// </summary>
        protected List<SimpleOperandType> Operand1DWord;
        /// <summary>
        /// Define allowed objects for operand 1 of type FWORD
        /// </summary>
        protected List<SimpleOperandType> Operand1FWord;
        /// <summary>
        /// Define allowed objects for operand 2 of DWORD type TABLE
        /// </summary>
        protected List<SimpleOperandType> Operand2DWordTable;
        /// <summary>
        /// Define allowed objects for operand 2 of FWORD type TABLE
        /// </summary>
        protected List<SimpleOperandType> Operand2FWordTable;
        #endregion

        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        public MinMaxArrRule()
        {
            // Define the part of instruction implied by default rule
            IsRelevantFor = RuleAbout.Table;

            // Two type families are allowed; a double-word target pairs with a double-word range
            // and a float target with a float range.
            Operand1DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand2DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord, ObjectAccessType.ReadWrite).ToList();

            // Float and double-word lists are kept apart so the family of the target can decide
            // which range is acceptable.
            Operand1FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand2FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.ReadWrite).ToList();

            // Both target families go to the base rule, so its left-operand check accepts either
            // one.
            _leftOperandAllowed.AddRange(Operand1DWord);
            _leftOperandAllowed.AddRange(Operand1FWord);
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
            // Base results come first; the final check treats them the same as local ones.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                if (binaryInstruction.RightOperand.IsExpression &&
                    !binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    // MIN and MAX share one rule, because the operand rules are the same for both.
                    if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Minimum ||
                        binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Maximum)
                    {
                        // If the count is not one, no operand check runs, so First() below always
                        // has an element.
                        if (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                        {
                            // Left operand determine the allowed type of the second operand.
                            if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                // A target is invalid only if it belongs to neither family; the
                                // family found here decides which source is allowed further down.
                                if (!Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType) &&
                                    !Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                                }

                                // For a function block, the extension check that runs matches the
                                // family of the target type. A block in neither family, or without
                                // that extension, gets no extension check here.
                                if (binaryInstruction.LeftOperand.IsFunctionBlock)
                                {
                                    if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType) && IfBlkWithDoubleExtension(binaryInstruction.LeftOperand))
                                    {
                                        CheckDoubleExtensionOnly(binaryInstruction.LeftOperand, null);
                                    }
                                    if (Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType) && IfBlkWithFloatExtension(binaryInstruction.LeftOperand))
                                    {
                                        CheckFloatExtensionOnly(binaryInstruction.LeftOperand, null);
                                    }
                                }
                            }
                            else
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }

                            // Second operand needs to a DWORD or FWORD array consistent with the first
                            var op = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                            if (op.IsVariable)
                            {
                                // This check accepts a range from either family; whether it
                                // matches the target is decided further down.
                                if (!Operand2DWordTable.Contains(op.OperandType) && !Operand2FWordTable.Contains(op.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(UseSymbols));
                                }
                            }
                            else
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(UseSymbols));
                            }

                            // The family check applies to variable and function-block targets,
                            // so both are tested against the source family. A function-block
                            // target takes the family of its extension, as its extension check
                            // above does (a block type can stand in both lists).
                            if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                // A double-word target with a float range is reported as
                                // incompatible here, although each operand passed its own type
                                // check. Example: a DWORD target with a float-range source.
                                if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType) && IfBlkWithDoubleExtension(binaryInstruction.LeftOperand))
                                {
                                    if (op.IsVariable && !Operand2DWordTable.Contains(op.OperandType))
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                                    }
                                }
                                else if (Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType) && IfBlkWithFloatExtension(binaryInstruction.LeftOperand))
                                {
                                    // The else-if lets a variable target in both lists be checked
                                    // against the double-word family only.
                                    if (op.IsVariable && !Operand2FWordTable.Contains(op.OperandType))
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                                    }
                                }
                            }
                        }
                    }
                }

                // Operand types must be compatible
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    // When the family check above has already reported an incompatibility, this
                    // guard keeps it from being added a second time.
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
