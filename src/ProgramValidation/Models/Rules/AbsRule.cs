/*
 * Validates assignments whose right side is a one-operand absolute-value expression, reporting
 * results through the ResultsHelper inherited from Rule. The constructor builds allowed
 * operand-type lists from InstructionPatterns for double words and floats. It uses write access
 * for the destination and read-write access for the source, and publishes the destination lists as
 * the allowed left operands. Apply runs the base checks, then checks the destination type, the
 * source type, function block extensions and destination/source agreement. Finally it adds a
 * general incompatibility result when any type check failed.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class AbsRule : Rule
    {
        #region Variables

        /// <summary>
        /// The 1 lists hold the allowed destination types, with write access. The 2 lists hold the
        /// allowed source types, with read-write access.
        /// </summary>
        protected List<SimpleOperandType> Operand1DWord;
        protected List<SimpleOperandType> Operand1FWord;

        protected List<SimpleOperandType> Operand2DWord;
        protected List<SimpleOperandType> Operand2FWord;

        #endregion


        #region Constructors

        public AbsRule()
        {
            IsRelevantFor = RuleAbout.Arithmetic;

            Operand1DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand2DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();

            Operand1FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand2FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            // Only the write lists go into the allowed left operands; the source lists are
            // consulted only inside Apply.
            _leftOperandAllowed.AddRange(Operand1DWord);
            _leftOperandAllowed.AddRange(Operand1FWord);
        }

        #endregion


        #region Public

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base checks run first. ResultsHelper.Results is returned at the end even when
            // none of the checks below apply.
            base.Apply(binaryInstruction);

            // Only valid, non-comparison assignments are checked, and only when the right side is
            // a unary ABS holding exactly one operand. Any other instruction returns with the base
            // results only.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                if ((binaryInstruction.RightOperand.IsExpression) && (!binaryInstruction.RightOperand.Expression.IsBinary))
                {
                    if ((binaryInstruction.RightOperand.Expression.UnaryExpressionOperator ==
                        UnaryExpressionOperator.Abs) && (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1))
                    {
                        // Left operand
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // The destination must be a variable or function block whose type is
                            // in either write list. A destination of any other kind is reported in
                            // the else branch.
                            if (!Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType) &&
                                !Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                    binaryInstruction.LeftOperand.ToString(UseSymbols));

                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                // Each list that contains the type triggers its own extension
                                // check, so the double and float checks are independent rather
                                // than exclusive.
                                if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                                {
                                    CheckDoubleExtensionOnly(binaryInstruction.LeftOperand);
                                }

                                if (Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                                {
                                    CheckFloatExtensionOnly(binaryInstruction.LeftOperand);
                                }
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, 
                                    binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // 1er operande
                        var firstOperand = binaryInstruction.RightOperand.Expression.SingleOperand.First();

                        // The single operand may also be a literal value, and its type must appear
                        // in either read-write list.
                        if (firstOperand.IsVariable || firstOperand.IsValue || firstOperand.IsFunctionBlock)
                        {
                            if (!Operand2DWord.Contains(firstOperand.OperandType) &&
                                !Operand2FWord.Contains(firstOperand.OperandType))
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                    firstOperand.ToString(UseSymbols));

                            if (firstOperand.IsFunctionBlock)
                            {
                                // For a function block source, the extension check runs only when
                                // IfBlkWithDoubleExtension, or IfBlkWithFloatExtension below,
                                // returns true. The destination extension above is checked
                                // unconditionally.
                                if (Operand2DWord.Contains(firstOperand.OperandType))
                                {
                                    // bloc fonction avec word en sortie mais double word en entrée nécessite extension à W par défaut
                                    if (IfBlkWithDoubleExtension(firstOperand)) 
                                    {
                                        CheckDoubleExtensionOnly(firstOperand);
                                    }
                                }

                                if (Operand2FWord.Contains(firstOperand.OperandType))
                                {
                                    // bloc fonction avec word en sortie mais float en entrée nécessite extension à W par défaut
                                    if (IfBlkWithFloatExtension(firstOperand)) 
                                    {
                                        CheckFloatExtensionOnly(firstOperand);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                firstOperand.ToString(UseSymbols));
                        }
                        
                        // Incompatibilité left right
                        if (binaryInstruction.LeftOperand.IsVariable)
                        {
                            // Agreement is checked only for a variable destination, not a function
                            // block one. Example: a double-word destination with a float source
                            // adds IncompatibleLeftRightOperands, and so does a float destination
                            // with a double-word source. The double-word branch is tested first.
                            if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                if (!Operand2DWord.Contains(firstOperand.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                        binaryInstruction.LeftOperand.ToString(UseSymbols),
                                        binaryInstruction.RightOperand.ToString(UseSymbols));
                                }
                            }
                            else if (Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                if (!Operand2FWord.Contains(firstOperand.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                        binaryInstruction.LeftOperand.ToString(UseSymbols),
                                        binaryInstruction.RightOperand.ToString(UseSymbols));
                                }
                            }
                        }

                        // Any type failure also yields one general incompatibility result. The
                        // Contains guard stops a second one when the agreement check above already
                        // added it.
                        if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                            ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                        {
                            if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                    binaryInstruction.LeftOperand.ToString(UseSymbols),
                                    binaryInstruction.RightOperand.ToString(UseSymbols));
                            }
                        }
                    }                
                }
            }

            return ResultsHelper.Results;
        }

        #endregion
    }
}
