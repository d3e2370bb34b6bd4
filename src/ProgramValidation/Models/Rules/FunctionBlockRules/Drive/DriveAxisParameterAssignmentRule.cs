namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Drive
{
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

    /// <summary>
    /// Checks if Drive Axis variables are used correctly.
    /// Only the Axis parameter of a function block may be assigned from a drive axis reference.
    /// </summary>
    public class DriveAxisParameterAssignmentRule : FbRuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DriveAxisParameterAssignmentRule"/> class.
        /// </summary>
        public DriveAxisParameterAssignmentRule()
        {
            // Limits this rule to assignment instructions; the comparison case is handled by
            // DriveAxisParameterComparisonRule.
            this.IsRelevantFor = RuleAbout.Sets;
        }


        /// <summary>
        /// Rule is active for assignments where an operand is a drive axis reference
        /// </summary>
        /// <param name="binaryInstruction">The binary instruction to be analyzed</param>
        /// <returns>True if rule application is necessary, false otherwise</returns>
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // The function block check in the base runs first, so an axis reference alone, with no
            // function block operand, never activates this rule.
            return base.IsActive(binaryInstruction) &&
                !binaryInstruction.IsValidComparison && // Is assignment
                (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.DriveAxisRef ||
                binaryInstruction.RightOperand.OperandType == SimpleOperandType.DriveAxisRef);
        }


        /// <summary>
        /// Checks that a drive axis reference is never assigned to and is only
        /// assigned to the Axis parameter of a function block.
        /// </summary>
        protected override void Execute()
        {
            // Writing into a drive axis reference is always rejected, whatever the right side is,
            // and the right side is then not checked.
            if (this.AnalyzingInstruction.LeftOperand.OperandType == SimpleOperandType.DriveAxisRef) // e.g. Axis := GlobalAxisREF
            {
                this.RaiseError(LadderValidationStates.InvalidLeftOperand);
            }
            else if (this.AnalyzingInstruction.RightOperand.OperandType == SimpleOperandType.DriveAxisRef) // e.g. xxx := GlobalAxisREF.Axis;
            {
                // A left operand that is not a function block gives null here, which counts as not
                // being the Axis parameter.
                IFunctionBlockParameterElement fbParameter = this.AnalyzingInstruction.LeftOperand.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(this.AnalyzingInstruction.LeftOperand.FunctionBlock) : null;

                // Not the Axis parameter?
                if (fbParameter == null || 
                    !string.Equals(((IFunctionBlockElement)fbParameter).VisibleName, "Axis", System.StringComparison.InvariantCultureIgnoreCase)) // Invalid result
                {
                    // Reported with both operands so the message shows the target and the axis
                    // reference.
                    this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                }
            }
        }

        /// <summary>
        /// Add a rule violation for the instruction currently parsed
        /// </summary>
        /// <param name="state">The descriptor for the issue found</param>
        protected override void RaiseError(LadderValidationStates state)
        {
            // States other than the two handled here add no result.
            switch (state)
            {
                case LadderValidationStates.InvalidLeftOperand:
                    this.ResultsHelper.AddResult(state, this.AnalyzingInstruction.LeftOperand.ToString(this.UseSymbols));
                    break;

                case LadderValidationStates.IncompatibleLeftRightOperands:
                    // Xxx := GlobalAxisREF; && GlobalAxisREF := Xxx;
                    this.ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, this.AnalyzingInstruction.LeftOperand.ToString(this.UseSymbols), this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                    break;
            }
        }
    }
}
