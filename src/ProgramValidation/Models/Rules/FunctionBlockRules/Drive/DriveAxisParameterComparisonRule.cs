namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Drive
{
    using System;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

    /// <summary>
    /// Checks if Drive Axis comparison are used correctly
    /// </summary>
    public class DriveAxisParameterComparisonRule : FbComparisonRuleBase
    {
        /// <summary>
        /// Rule is active for comparisons where an operand is a drive axis reference
        /// </summary>
        /// <param name="binaryInstruction">The binary instruction to be analyzed</param>
        /// <returns>True if rule application is necessary, false otherwise</returns>
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Only comparisons with an axis reference on one side reach this rule; the base also
            // requires a resolved function block operand.
            return base.IsActive(binaryInstruction) &&
                binaryInstruction.IsValidComparison &&
                (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.DriveAxisRef ||
                binaryInstruction.RightOperand.OperandType == SimpleOperandType.DriveAxisRef);
        }

        #region FbComparisonRuleBase

        /// <summary>
        /// Does not support drive axis to be a valid comparison here
        /// </summary>
        protected override bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, IFunctionBlockParameterElement rightFbParameter)
        {
            // Axis := Axis2 => incompatible
            this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
            // Two function block parameters compared with each other are always rejected here,
            // whatever their names.
            return false;
        }

        /// <summary>
        /// Checks if left operand is a drive axis and right one is a valid drive axis name with valid comparison operator
        /// </summary>
        /// <param name="leftFbParameter">Left function block parameter</param>
        /// <param name="rightOperand">Right operand</param>
        /// <returns>True if comparison is valid</returns>
        protected override bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, ComposedOperand rightOperand)
        {
            // Left parameter is not drive axis => incompatible (e.g. AxisParameter = Axis2Ref)
            if (!((IFunctionBlockElement)leftFbParameter).VisibleName.Equals("Axis", StringComparison.InvariantCultureIgnoreCase))
            {
                // The parameter name is matched against "Axis" ignoring case, as in the assignment
                // rule, so "AXIS" is accepted too.
                this.RaiseError(LadderValidationStates.InvalidTypeLeftOperand);
                return false;
            }

            // Right operand is not variable or is not axis variable => incompatible (e.g. Axis2Ref = TestString)
            if (!rightOperand.IsVariable ||
                rightOperand.OperandType != SimpleOperandType.DriveAxisRef)
            {
                // Both conditions are needed: the right side must be a variable and also of drive
                // axis reference type.
                this.RaiseError(LadderValidationStates.InvalidTypeRightOperand);
                return false;
            }

            // Comparison operator not valid? (e.g. Axis2Ref > GlobalAxisRef)
            if (this.AnalyzingInstruction.BinaryInstructionOperator !=
                BinaryInstructionOperator.Different && // <>
                this.AnalyzingInstruction.BinaryInstructionOperator !=
                BinaryInstructionOperator.Equals) // ==
            {
                // Only equality and inequality are allowed; ordering operators have no meaning for
                // axis references.
                this.RaiseError(LadderValidationStates.UnsupportedComparisonOperator);
                return false;
            }

            // Reached only when the name, the right operand type and the operator all pass.
            return true;
        }

        /// <summary>
        /// Wrong order (e.g. RisingEdge < Axis2Ref) => incompatible
        /// </summary>
        protected override bool CheckComparison(ComposedOperand leftOperand, IFunctionBlockParameterElement rightFbParameter)
        {
            // Left operand is not variable or is not axis variable => incompatible (e.g. Axis2Ref <> TestString)
            this.RaiseError(LadderValidationStates.InvalidLeftOperand);
            // A parameter on the right side is always rejected; the axis parameter must be on the
            // left.
            return false;
        }

        #endregion
    }
}
