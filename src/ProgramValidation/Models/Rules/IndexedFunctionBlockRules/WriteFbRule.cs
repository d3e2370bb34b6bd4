/*
 * Checks an instruction whose single operand is a WriteFb expression with three operands: a
 * function block, an index and the value to write. Apply first checks the operand count, then
 * validates the value, the function block and the index separately, adding one state per problem
 * to ResultsHelper and returning its Results list. The value must be a read/write word or
 * double-word variable. Timer and counter blocks narrow that further by their extension, and
 * generic blocks are checked by rebuilding the call as a textual assignment and passing it to
 * FunctionBlockOperandTypeHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using Patterns = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.IndexedFunctionBlockRules
{
    /// <summary>
    /// <para>Rule class, applies validation logic on WriteFb operator.</para>
    /// <para>This class does not handle 'function blocks must be uninitialized' checks.</para>
    /// </summary>
    public class WriteFbRule : Rule
    {
        /// <summary>
        /// Simple operand types allowed as read/write words, filled once per rule instance by the
        /// constructor and read by Apply for the value operand.
        /// </summary>
        protected List<SimpleOperandType> Operand1Word;
        /// <summary>
        /// Same as Operand1Word, for read/write double words; a value in this list is accepted
        /// generally but rejected for a timer or counter "P" extension.
        /// </summary>
        protected List<SimpleOperandType> Operand1Dword;

        #region - Constructors -

        /// <summary>
        /// Constructor of the WriteFb rule
        /// </summary>
        public WriteFbRule()
        {
            this.Operand1Word = InstructionPatterns.GetAllowedSimpleOperands(Patterns.ObjectType.Word, Patterns.ObjectAccessType.ReadWrite).ToList();
            this.Operand1Dword = InstructionPatterns.GetAllowedSimpleOperands(Patterns.ObjectType.DoubleWord, Patterns.ObjectAccessType.ReadWrite).ToList();
        }

        #endregion

        #region - Apply -

        /// <summary>
        /// This method applies our rule on the instruction, if our instruction contains a "WriteFb" operation.
        /// </summary>
        /// <param name="binaryInstruction">instruction on which we apply our rule</param>
        /// <returns>the validation results</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);
            // Any other instruction shape, or a unary expression with a different operator, falls
            // through so that this rule adds nothing.
            if (binaryInstruction.IsValidUnaryInstruction)
            {
                var uex = binaryInstruction.SingleOperand;
                if (uex.IsExpression && uex.Expression.IsUnary && uex.Expression.UnaryExpressionOperator == UnaryExpressionOperator.WriteFb)
                {
                    // Operand order is fixed: [0] function block, [1] index, [2] value, so fewer
                    // than three cannot be checked and the method stops here.
                    if (uex.Expression.SingleOperand.Count() < 3)
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.MissingOperand, uex.ToString(this.UseSymbols));
                        return this.ResultsHelper.Results;
                    }

                    var vpw = uex.Expression.SingleOperand[2];
                    var fb = uex.Expression.SingleOperand[0];
                    // Text of the block without symbols, with each "0." turned into ".", used as
                    // the element shown in left-operand messages.
                    var fbsique = fb.ToString(false).Replace("0.", ".");
                    var index = uex.Expression.SingleOperand[1];

                    // The checks on the value are chained, so at most one value result is added:
                    // not valid, not a variable, or a type in neither the word nor the double-word
                    // list.
                    if (!vpw.IsValid)
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidRightOperand, vpw.ToString(this.UseSymbols));
                    }
                    else if (!vpw.IsVariable)
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, vpw.ToString(this.UseSymbols));
                    }
                    else if (!this.Operand1Word.Contains(vpw.OperandType) && !this.Operand1Dword.Contains(vpw.OperandType))
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, vpw.ToString(this.UseSymbols));
                    }

                    // Block checks are independent of the value checks above, so one WriteFb can
                    // yield results for value, block and index together.
                    if (!fb.IsValid)
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidLeftOperand, fbsique);
                    }
                    else if (!fb.IsFunctionBlock)
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, fbsique);
                    }
                    else if (fb.OperandType == SimpleOperandType.TimerFunctionBlock || fb.OperandType == SimpleOperandType.CounterFunctionBlock)
                    {
                        // For timer and counter blocks the extension decides: "P" accepts only a
                        // word value, "V" is reported as read-only, and any other extension is an
                        // invalid descriptor.
                        if (fb.FunctionBlock.Extension == "P")
                        {
                            if (!this.Operand1Word.Contains(vpw.OperandType))
                            {
                                this.ResultsHelper.AddResult(LadderValidationStates.NotTheSameType, vpw.ToString(this.UseSymbols), fbsique);
                            }
                        }
                        else if (fb.FunctionBlock.Extension == "V")
                        {
                            this.ResultsHelper.AddResult(LadderValidationStates.WriteIntoBlkReadonlyExtension, fb.FunctionBlock.BaseVariable, fb.FunctionBlock.Extension);
                        }
                        else
                        {
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidDescriptor, fbsique);
                        }                        
                    }
                    else if (fb.OperandType == SimpleOperandType.GenericFunctionBlock)
                    {
                        // A generic block is checked by building the text "<block> := <value>" and
                        // reusing the assignment validation instead of duplicating it here.
                        BinaryInstruction instruction = new BinaryInstruction(fb.ToString(UseSymbols) + " := " + vpw.ToString(UseSymbols), false);
                        List<RuleResult> res = new List<RuleResult>();
                        FunctionBlockOperandTypeHelper.Validate(instruction, res);

                        // Every helper result is copied except InvalidNotConfiguredFunctionBlock,
                        // so a block that is not configured is not reported by this rule.
                        foreach (RuleResult result in res.Where(r => r.State != LadderValidationStates.InvalidNotConfiguredFunctionBlock))
                        {
                            ResultsHelper.AddResult(result.State, result.Elements);
                        }
                    }
                    else
                    {
                        // Any other function block type cannot be written with WriteFb.
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, fbsique);
                    }

                    // The validity check is not chained to the type checks below, so an invalid
                    // index can also get a type result.
                    if (!index.IsValid)
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidOp2RightOperand, index.ToString(this.UseSymbols));
                    }

                    if (!index.IsVariable)
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, index.ToString(this.UseSymbols));
                    }
                    else if (index.OperandType != SimpleOperandType.UserFunctionRetWord)
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, index.ToString(this.UseSymbols));
                    }
                }
            }

            return this.ResultsHelper.Results;
        }
        #endregion
    }
}
