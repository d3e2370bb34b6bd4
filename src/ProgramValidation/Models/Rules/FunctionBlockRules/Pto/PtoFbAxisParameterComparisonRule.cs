using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Pto
{
    /// <summary>
    /// PtoFbAxisParameterComparisonRule class : analyzer that checks binary instructions of comparison containing an operand on a pto axis function block.
    /// </summary>
    public class PtoFbAxisParameterComparisonRule : FbComparisonRuleBase
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public PtoFbAxisParameterComparisonRule()
        {
        }
        
        /// <summary>
        /// Analyzes binary instruction to decide if this rule is active 
        /// </summary>
        /// <param name="binaryInstruction">binary instruction</param>
        /// <returns>true if this rule is active</returns>
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Requires a valid comparison where at least one side is an axis reference; the
            // subclass checks below then decide which pairings are accepted.
            return base.IsActive(binaryInstruction) &&
                   (binaryInstruction.IsValidComparison &&
                    (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.PtoAxisRef || binaryInstruction.RightOperand.OperandType == SimpleOperandType.PtoAxisRef));
        }

        /// <summary>
        /// Checks the comparison between 2 parameters of a function block
        /// </summary>
        /// <param name="leftFbParameter">The left parameter of the function block</param>
        /// <param name="rightFbParameter">The right parameter of the function block</param>
        /// <returns>true if the comparison is valid</returns>
        protected override bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, IFunctionBlockParameterElement rightFbParameter)
        {
            // Comparing two function block parameters is always rejected for axis references,
            // whatever the parameters are.
            RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
            return false;
        }

        /// <summary>
        /// Checks the comparison beetween a fb parameter and an operand
        /// </summary>
        /// <param name="leftFbParameter">The left parameter of the function block</param>
        /// <param name="rightOperand">The right operand</param>
        /// <returns>true if the comparison is valid</returns>
        protected override bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, ComposedOperand rightOperand)
        {
            // Only the Axis parameter may be compared; any other parameter of the block is
            // rejected first, before the right operand is examined.
            if (!leftFbParameter.VisibleName.Equals("Axis", StringComparison.InvariantCultureIgnoreCase))
            {
                RaiseError(LadderValidationStates.InvalidTypeLeftOperand);
                return false;
            }
            // The right side must be a variable of axis reference type; a constant or another type
            // is rejected.
            if (!rightOperand.IsVariable || rightOperand.OperandType != SimpleOperandType.PtoAxisRef)
            {
                RaiseError(LadderValidationStates.InvalidTypeRightOperand);
                return false;
            }
            // Only equality and inequality are allowed, since ordering comparisons are rejected
            // for axis references.
            if ((AnalyzingInstruction.BinaryInstructionOperator != BinaryInstructionOperator.Different) &&
                (AnalyzingInstruction.BinaryInstructionOperator != BinaryInstructionOperator.Equals))
            {
                RaiseError(LadderValidationStates.UnsupportedComparisonOperator);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the comparison between an operand and a fb parameter. 
        /// </summary>
        /// <param name="leftOperand">The left operand</param>
        /// <param name="rightFbParameter">The right fb parameter</param>
        /// <returns>True if the comparison is valid</returns>
        protected override bool CheckComparison(ComposedOperand leftOperand, IFunctionBlockParameterElement rightFbParameter)
        {
            // The Axis parameter must be on the left; an operand compared against a function block
            // parameter on the right is always rejected.
            RaiseError(LadderValidationStates.InvalidLeftOperand);
            return false;
        }
    }
}
