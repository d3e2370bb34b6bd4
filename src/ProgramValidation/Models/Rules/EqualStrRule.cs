/*
 * Validates an assignment whose right side is a binary string-equality test between two word
 * tables. The result target may be a variable of a writable single-word type, or a function block
 * limited to word extensions. Both compared operands must be variables of a read/write word-range
 * type. Each failing operand adds its own code to ResultsHelper: left, second or third. Any of
 * these then adds one IncompatibleLeftRightOperands result naming both sides. The rule is filed
 * under RuleAbout.Table and returns ResultsHelper.Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class EqualStrRule:Rule
    {
        /// <summary>
        /// Target types are single words that can be written, unlike the word ranges accepted for
        /// the compared operands.
        /// </summary>
        protected List<SimpleOperandType> Operand1 = InstructionPatterns
           .GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write)
           .ToList();

        /// <summary>
        /// One list serves both compared operands. Failures still report under the Op2 or Op3 code,
        /// depending on position.
        /// </summary>
        protected List<SimpleOperandType> Operand2And3WordTable = InstructionPatterns
            .GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.ReadWrite)
            .ToList();

        public EqualStrRule()
        {
            IsRelevantFor = RuleAbout.Table;
            // Only the single-word target types are shared with the base class through
            // _leftOperandAllowed.
            _leftOperandAllowed.AddRange(Operand1);
        }
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Checks run only for a valid binary instruction that is not a comparison; otherwise
            // the results are returned unchanged.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // Requires a binary expression with the StringEqual operator. Its LeftOperand and
                // RightOperand are the two tables being compared.
                if (binaryInstruction.RightOperand.IsExpression && binaryInstruction.RightOperand.Expression.IsBinary &&
               binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.StringEqual)
                {
                    //chr_State := STR_EQ(MT_Cam, IisAutoMode)
                    if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                    {
                        //Test de l'op gauche
                        if (binaryInstruction.LeftOperand.IsVariable && !Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // Function blocks skip the Operand1 type test entirely and are only
                        // checked for word extensions. The conversion rules, by contrast, test
                        // both.
                        if (binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            CheckWordExtensionOnly(binaryInstruction.LeftOperand);
                        }
                    }
                    else
                    {
                        // Constants and any other target that is neither a variable nor a function
                        // block are always rejected.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }

                    //test le 2 et le 3 sont variable et sont des word table
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                    {
                        // A compared operand fails if it is not a variable, or if it is a variable
                        // whose type is outside the word-range list.
                        if (!Operand2And3WordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                    }

                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable)
                    {
                        if (!Operand2And3WordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                    }
                }

                // This summary sits outside the StringEqual block, so it reacts to any
                // invalid-type result ResultsHelper holds at this point. The guard keeps
                // IncompatibleLeftRightOperands from being added twice.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand)
                    || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                {
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols),
                            binaryInstruction.RightOperand.ToString(UseSymbols));

                    }
                }
            }
            return ResultsHelper.Results;
        }
    }
}
