/*
 * Validates a ladder instruction that assigns a one-operand DIntToReal conversion. The target must
 * be a variable or function block with a writable float type, and the source must be a variable or
 * function block from the DoubleWord read-write list. Function-block operands also go through the
 * inherited extension checks, float for the target and double for the source. After the per-side
 * checks, any InvalidTypeLeftOperand or InvalidTypeOp2RightOperand result in ResultsHelper adds
 * one IncompatibleLeftRightOperands entry, and the accumulated results are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class DintToRealRule : Rule
    {
        /// <summary>
        /// Float types allowed for the written target; these are also added to the inherited
        /// left-operand set.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// DoubleWord types allowed for the value inside the conversion, obtained for read-write
        /// access.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public DintToRealRule()
        {
            IsRelevantFor = RuleAbout.Convert;

            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();

            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Base checks run first; their results stay in ResultsHelper and count toward the
            // summary below.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction)
            {
                if (!binaryInstruction.IsValidComparison)
                {
                    // All four conditions must hold: a unary DIntToReal expression with exactly
                    // one operand. The count test also keeps First() below safe.
                    if ((binaryInstruction.RightOperand.IsExpression)
                        && !(binaryInstruction.RightOperand.Expression.IsBinary)
                        && (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.DIntToReal)
                        && (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1))
                    {
                        // Both variables and function blocks are type-checked against the float
                        // write list; any other operand kind, such as a constant, is rejected in
                        // the else branch.
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            
                            // A function block also gets CheckFloatExtensionOnly, on top of the
                            // type-list test that has already run.
                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                CheckFloatExtensionOnly(binaryInstruction.LeftOperand);
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // For example, a constant source records InvalidTypeOp2RightOperand here,
                        // and the summary check then adds IncompatibleLeftRightOperands.
                        var firstRightOperand = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                        if (firstRightOperand.IsVariable || firstRightOperand.IsFunctionBlock)
                        {
                            if (!Operand2.Contains(firstRightOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, firstRightOperand.ToString(UseSymbols));
                            }
                            
                            // A function-block source is passed to CheckDoubleExtensionOnly to
                            // match the DoubleWord source type.
                            if (firstRightOperand.IsFunctionBlock)
                            {
                                CheckDoubleExtensionOnly(firstRightOperand);
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, firstRightOperand.ToString(UseSymbols));
                        }
                    }

                    // This is evaluated even when the expression branch was skipped, so errors
                    // from the base checks also trigger the summary.
                    if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                        || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                    {
                        // Keeps the summary to a single entry, even when both sides failed.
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
