/*
 * Validates an assignment whose right side is the unary ASCII-to-DINT conversion of one operand.
 * The target must be a variable or function block of a writable double-word type, and the source
 * must be a memory word or constant word variable. Each failed check adds its own result code
 * through ResultsHelper, and any invalid-type result then adds one IncompatibleLeftRightOperands
 * result naming both sides. Apply returns ResultsHelper.Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class AsciiToDintRule : Rule
    {
        /// <summary>
        /// Target types are the simple operands that can be written as a double word; ToList gives
        /// this instance its own list.
        /// </summary>
        protected List<SimpleOperandType> Operand1 = InstructionPatterns
            .GetAllowedSimpleOperands(ObjectType.DoubleWord,ObjectAccessType.Write)
            .ToList();

        /// <summary>
        /// Allowed types for the conversion's single source operand. A variable of any other type,
        /// or any non-variable, is reported as an invalid second operand.
        /// </summary>
        protected List<SimpleOperandType> Operand2 = new List<SimpleOperandType>(){SimpleOperandType.MemoryWord, SimpleOperandType.ConstantWord};

     
        
        public AsciiToDintRule()
        {
            IsRelevantFor = RuleAbout.Convert;
            // Shares the target types with the base class through _leftOperandAllowed. The source
            // list is used only in Apply.
            _leftOperandAllowed.AddRange(Operand1);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);
            // Checks run only for a valid binary instruction that is not a comparison; otherwise
            // the results are returned unchanged.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // Matches only a unary AsciiToDInt expression with exactly one operand. The count
                // test also keeps the First call below from running on an empty list.
                if (binaryInstruction.RightOperand.IsExpression
                    && !binaryInstruction.RightOperand.Expression.IsBinary
                    && binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.AsciiToDInt
                    && binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1
                    )
                {
                    // A function block target must pass the same type test and is then also
                    // limited to double extensions. Any other kind of operand, such as a constant,
                    // is rejected outright.
                    if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                    {
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        if (binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            CheckDoubleExtensionOnly(binaryInstruction.LeftOperand);
                        }

                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }


                    // Despite its name, this holds the conversion's only operand, not the
                    // instruction's left side.
                    ComposedOperand leftOperand = binaryInstruction.RightOperand.Expression.SingleOperand.First<ComposedOperand>();
                    if (leftOperand.IsVariable)
                    {
                        if (!Operand2.Contains(leftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, leftOperand.ToString(UseSymbols));
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, leftOperand.ToString(UseSymbols));
                    }
                }

                // This summary sits outside the match block, so it reacts to any invalid-type
                // result ResultsHelper holds at this point. The Contains guard keeps
                // IncompatibleLeftRightOperands from being added twice.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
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
