/*
 * Validates comparisons in which either side is a PTO motion table reference. Of the three
 * CheckComparison overloads, two always fail: parameters on both sides, and a parameter only on
 * the right. The overload with a parameter only on the left passes only for a Table parameter
 * compared with a motion table variable using = or <>. Every failure raises exactly one error
 * before returning false.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Pto
{
    public class PtoFbMotionTableParameterComparisonRule : FbComparisonRuleBase
    {
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            return base.IsActive(binaryInstruction) && 
                   binaryInstruction.IsValidComparison &&
                   (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.PtoMtRef ||
                    binaryInstruction.RightOperand.OperandType == SimpleOperandType.PtoMtRef);
        }

        /// <summary>
        /// Comparing two function block parameters is always rejected, whatever their names.
        /// </summary>
        protected override bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, IFunctionBlockParameterElement rightFbParameter)
        {
            RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
            return false;
        }

        protected override bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, ComposedOperand rightOperand)
        {
            // The left parameter must be Table, ignoring case. Any other parameter gives
            // InvalidTypeLeftOperand.
            if (!leftFbParameter.VisibleName.Equals("Table", StringComparison.InvariantCultureIgnoreCase))
            {
                RaiseError(LadderValidationStates.InvalidTypeLeftOperand);
                return false;
            }

            // The right side must be a variable of motion table reference type, so a constant or
            // another operand type is rejected.
            if (!rightOperand.IsVariable || rightOperand.OperandType != SimpleOperandType.PtoMtRef)
            {
                RaiseError(LadderValidationStates.InvalidTypeRightOperand);
                return false;
            }

            // Only equality and difference are allowed. For example, Table < a motion table
            // reference gives UnsupportedComparisonOperator.
            if(AnalyzingInstruction.BinaryInstructionOperator != BinaryInstructionOperator.Different
                && AnalyzingInstruction.BinaryInstructionOperator != BinaryInstructionOperator.Equals)
            {
                RaiseError(LadderValidationStates.UnsupportedComparisonOperator);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A parameter only on the right is reported against the left operand as
        /// InvalidLeftOperand.
        /// </summary>
        protected override bool CheckComparison(ComposedOperand leftOperand, IFunctionBlockParameterElement rightFbParameter)
        {
            RaiseError(LadderValidationStates.InvalidLeftOperand);
            return false;
        }
    }
}
