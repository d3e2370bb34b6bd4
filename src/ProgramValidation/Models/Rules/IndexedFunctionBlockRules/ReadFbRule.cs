/*
 * Checks instructions whose right side is a unary ReadFb expression, reporting problems through
 * ResultsHelper after the base rule has run. The left operand must be a valid variable whose type
 * is a writable word or double word. The expression needs at least two operands: the first must be
 * a function block and the second a UserFunctionRetWord variable. Timer and counter blocks are
 * checked here by extension and destination size. Generic blocks are checked by building an
 * assignment from the left operand and the block and running it through
 * FunctionBlockOperandTypeHelper, minus its not-configured results.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.IndexedFunctionBlockRules
{
    public class ReadFbRule : Rule
    {
        /// <summary>
        /// Operand types writable as a word; a V or P timer or counter read must target one of
        /// these.
        /// </summary>
        protected List<SimpleOperandType> Operand1Word;
        /// <summary>
        /// Operand types writable as a double word; together with the word list they make up the
        /// allowed left operands.
        /// </summary>
        protected List<SimpleOperandType> Operand1Dword;

        public ReadFbRule()
        {
            Operand1Word = InstructionPatterns.GetAllowedSimpleOperands(InstructionBuilder.Patterns.ObjectType.Word, InstructionBuilder.Patterns.ObjectAccessType.Write).ToList();
            Operand1Dword =InstructionPatterns.GetAllowedSimpleOperands(InstructionBuilder.Patterns.ObjectType.DoubleWord, InstructionBuilder.Patterns.ObjectAccessType.Write).ToList();
            _leftOperandAllowed.AddRange(Operand1Word);
            _leftOperandAllowed.AddRange(Operand1Dword);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Comparisons and invalid instructions are left with only the base rule's results.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                ComposedOperand op1 = binaryInstruction.LeftOperand;
                ComposedOperand op2 = binaryInstruction.RightOperand;

                if (op2.IsExpression && op2.Expression.IsUnary && op2.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ReadFb)
                {
                    // The left-operand checks stop at the first failure, so at most one
                    // left-operand error is added here.
                    if (!op1.IsValid)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidLeftOperand, op1.ToString(this.UseSymbols));
                    }
                    else if (!op1.IsVariable)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, op1.ToString(this.UseSymbols));
                    }
                    else if (!Operand1Word.Contains(op1.OperandType) && !Operand1Dword.Contains(op1.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, op1.ToString(this.UseSymbols));
                    }

                    // Fewer than two operands skips every operand check; one operand reports only
                    // MissingOp3RightOperand, none reports both MissingOp3RightOperand and
                    // MissingOp2RightOperand.
                    if (op2.Expression.SingleOperand.Count() < 2)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.MissingOp3RightOperand, op2.ToString(this.UseSymbols));

                        if (op2.Expression.SingleOperand.Count() < 1)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.MissingOp2RightOperand, op2.ToString(this.UseSymbols));
                        }
                    }
                    else
                    {
                        ComposedOperand op2Op1 = op2.Expression.SingleOperand[0];
                        // Messages about the block use its non-symbol text with every "0."
                        // replaced by ".".
                        string op2Op1String = op2Op1.ToString(false).Replace("0.", ".");
                        ComposedOperand op2Op2 = op2.Expression.SingleOperand[1];

                        if (!op2Op1.IsValid)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidRightOperand, op2Op1String);
                        }
                        else if (!op2Op1.IsFunctionBlock)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, op2Op1String);
                        }
                        else if (op2Op1.OperandType == SimpleOperandType.TimerFunctionBlock || op2Op1.OperandType == SimpleOperandType.CounterFunctionBlock)
                        {
                            // The V and P extensions of a timer or counter accept only a word
                            // destination, so a double-word left operand gets NotTheSameType; this
                            // runs even when the left operand already failed above, so both errors
                            // can appear.
                            if (op2Op1.FunctionBlock.Extension == "V" || op2Op1.FunctionBlock.Extension == "P")
                            {
                                if (!Operand1Word.Contains(op1.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.NotTheSameType, new[] { op1.ToString(this.UseSymbols), op2Op1String });
                                }
                            }
                            else
                            {
                                // Any other timer or counter extension is reported as
                                // InvalidDescriptor.
                                ResultsHelper.AddResult(LadderValidationStates.InvalidDescriptor, op2Op1String);
                            }
                        }
                        else if (op2Op1.OperandType == SimpleOperandType.GenericFunctionBlock)
                        {
                            // The read is recast as the text "left := block" and parsed into a new
                            // instruction, so the shared function-block rules judge the types as
                            // if the block were assigned directly.
                            BinaryInstruction testInstruction = new BinaryInstruction(op1.ToString(this.UseSymbols) + " := " + op2Op1.ToString(this.UseSymbols), false);
                            List<RuleResult> fbResults = new List<RuleResult>();
                            FunctionBlockOperandTypeHelper.Validate(testInstruction, fbResults);

                            // InvalidNotConfiguredFunctionBlock results are dropped; every other
                            // state is re-added with its elements.
                            foreach (RuleResult fbResult in fbResults.Where(r => r.State != LadderValidationStates.InvalidNotConfiguredFunctionBlock))
                            {
                                ResultsHelper.AddResult(fbResult.State, fbResult.Elements);
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, op2Op1String);
                        }

                        // The validity check and the type check below are independent, so one
                        // third operand can report both InvalidOp3RightOperand and
                        // InvalidTypeOp3RightOperand.
                        if (!op2Op2.IsValid)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidOp3RightOperand, op2Op2.ToString(this.UseSymbols));
                        }

                        if (!op2Op2.IsVariable)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, op2Op2.ToString(this.UseSymbols));
                        }
                        else if (op2Op2.OperandType != SimpleOperandType.UserFunctionRetWord)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, op2Op2.ToString(this.UseSymbols));
                        }
                    }
                }
            }

            return ResultsHelper.Results;
        }
    }
}
