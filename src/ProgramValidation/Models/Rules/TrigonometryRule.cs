/*
 * Validates an assignment whose right side is a single-operand sine, cosine, tangent or arc
 * function. The left side must be a writable float and the argument a read/write float. The
 * constructor fills both operand-type lists from InstructionPatterns and registers the left one
 * with the inherited _leftOperandAllowed. Apply runs the base checks, tests each side against its
 * list, and adds an incompatibility state when a type error is held. Results accumulate in the
 * inherited ResultsHelper, and its Results list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class TrigonometryRule : Rule
    {
       /// <summary>
       /// Writable float types allowed as the assignment target.
       /// </summary>
       protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Read/write float types allowed as the function argument.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public TrigonometryRule()
        {
            IsRelevantFor = RuleAbout.Trigonometry;
            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();
            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Comparisons and ill-formed instructions skip the operand checks.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                if (binaryInstruction.RightOperand.IsExpression
                    && !binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    // Only these six unary operators are handled; any other operator, a binary
                    // expression or a right side that is not an expression adds nothing here.
                    if ((binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Cosine)
                        || (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Sine)
                        || (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Tangent)
                        || (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ArcCosine)
                        || (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ArcSine)
                        || (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ArcTangent))
                    {
                        // An operand count other than one skips both checks, so no type state is
                        // added for it.
                        if (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                        {
                            // A left side that is not a variable fails, as does a variable whose
                            // type is not a writable float.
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


                            var op = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                            // The argument fails when it is not a variable or its type is not in
                            // Operand2; no kind cross-check follows because both sides must be
                            // float.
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
                }
            }

            // This check sits outside the validity test, so it runs for every instruction and
            // reacts to any InvalidType state ResultsHelper already holds.
            // IncompatibleLeftRightOperands is added once, naming both sides.
            if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                    || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
            {
                if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                {
                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                }
            }

            return ResultsHelper.Results;
        }
    }
}
