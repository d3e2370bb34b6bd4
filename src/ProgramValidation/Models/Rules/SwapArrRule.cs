/*
 * Validates an assignment whose right side is the unary SWAP of one word range. It first asks
 * whether the current project's management level supports SWAP, reading the project through the
 * service locator's context. It then requires the destination and source to be range variables
 * from the allowed lists, and of equal length when both are ranges. Each failure is added to
 * ResultsHelper, and an invalid type or a length mismatch also adds an
 * IncompatibleLeftRightOperands result. Apply returns ResultsHelper.Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class SwapArrRule:Rule
    {
        /// <summary>
        /// Destination types are writable word ranges; the constructor extends this list with four
        /// more range kinds.
        /// </summary>
        protected List<SimpleOperandType> Operand1 =InstructionPatterns
            .GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.Write)
            .ToList();
        /// <summary>
        /// Source types are read/write word ranges, extended with the same four kinds plus three
        /// more that the destination does not accept.
        /// </summary>
        protected List<SimpleOperandType> Operand2 =InstructionPatterns
            .GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.ReadWrite)
            .ToList();
        public SwapArrRule()
        {
            IsRelevantFor = RuleAbout.Table;

            // These additions change only this instance's lists, because each field holds a new
            // list created by ToList.
            Operand1.AddRange(new List<SimpleOperandType>()
            {
                SimpleOperandType.AnalogIoRange,
                SimpleOperandType.OutputAssemblyRange,
                SimpleOperandType.InputRegisterRange,
                SimpleOperandType.RegisterOutputIoScannerRange
            });

            Operand2.AddRange(new List<SimpleOperandType>()
            {
                SimpleOperandType.AnalogIoRange,
                SimpleOperandType.OutputAssemblyRange,
                SimpleOperandType.InputRegisterRange,
                SimpleOperandType.RegisterOutputIoScannerRange,
                SimpleOperandType.InputAssemblyRange,
                SimpleOperandType.HoldingRegisterRange,
                SimpleOperandType.RegisterInputIoScannerRange
            });
            // This runs after both AddRange calls, so the base class's _leftOperandAllowed also
            // receives the four extra range kinds.
            _leftOperandAllowed.AddRange(Operand1);
        }
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary && 
                    binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Swap)
                {
                    // The support check does not stop validation: the operand checks below still
                    // run and add their own results. The message arguments are the instruction
                    // name and a level string.
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsSwapInstruction(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.UnsupportedInstructionWithActualFunctionalLevel, "SWAP", "11.0");
                    }
                    // One condition covers both failure cases: a destination that is not a
                    // variable, or a variable whose type is outside Operand1.
                    if (!binaryInstruction.LeftOperand.IsVariable || !Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }

                    // Despite its name, this holds the SWAP expression's operand, not the
                    // instruction's left side.
                    ComposedOperand leftOperand = binaryInstruction.RightOperand.Expression.SingleOperand.First<ComposedOperand>();
                    if (!leftOperand.IsVariable || !Operand2.Contains(leftOperand.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, leftOperand.ToString(UseSymbols));
                    }

                    // In effect this requires both operands to be range variables with different
                    // Length values. For example, a destination of length 4 and a source of length
                    // 6 add DifferentRangeLengths, while two ranges of length 6 pass.
                    if (binaryInstruction.LeftOperand.IsVariable && binaryInstruction.LeftOperand.Variable.IsRange && leftOperand.IsVariable && leftOperand.Variable.IsRange && leftOperand.Variable.Length != binaryInstruction.LeftOperand.Variable.Length &&
                        binaryInstruction.LeftOperand.Variable.IsRange && leftOperand.Variable.IsRange && leftOperand.Variable.Length != binaryInstruction.LeftOperand.Variable.Length)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.DifferentRangeLengths, binaryInstruction.LeftOperand.ToString(UseSymbols), leftOperand.ToString(UseSymbols));
                    }
                }

                // This sits outside the SWAP block, and a length mismatch alone also triggers it.
                // Unlike the other rules, it adds IncompatibleLeftRightOperands without first
                // checking whether ResultsHelper already holds one.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand) || ResultsHelper.Contains(LadderValidationStates.DifferentRangeLengths))
                {
                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols),
                        binaryInstruction.RightOperand.ToString(UseSymbols));
                }
            }
            return ResultsHelper.Results;
        }
    }
}
