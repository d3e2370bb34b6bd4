/*
 * Validates non-comparison instructions in which either side is a PTO axis reference. An axis
 * reference may not be the target of an assignment. When it is the source, the target must be a
 * function block parameter whose visible name is Axis, ignoring case. Execute raises at most one
 * error, and RaiseError turns it into a result holding the operand texts, written with symbols
 * when UseSymbols is set.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Pto
{
    public class PtoFbAxisParameterAssignmentRule : FbRuleBase
    {
        public PtoFbAxisParameterAssignmentRule()
        {
            IsRelevantFor = RuleAbout.Sets;
        }

        /// <summary>
        /// Both operand types are tested here so that Execute only runs when an axis reference is
        /// actually present.
        /// </summary>
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            return base.IsActive(binaryInstruction) && 
                   !binaryInstruction.IsValidComparison &&
                   (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.PtoAxisRef ||
                    binaryInstruction.RightOperand.OperandType == SimpleOperandType.PtoAxisRef);
        }

        protected override void Execute()
        {
            // A plain ExpandedAxis variable is not a valid left operand
            if (AnalyzingInstruction.LeftOperand.OperandType == SimpleOperandType.PtoAxisRef)
            {
                RaiseError(LadderValidationStates.InvalidLeftOperand);
                return;
            }

            // A plain ExpandedAxis variable should be used with a parameter of this type
            if (AnalyzingInstruction.RightOperand.OperandType == SimpleOperandType.PtoAxisRef)
            {
                // A left operand that is not a function block yields null, which fails the name
                // test. For example, assigning an axis reference to a plain memory word gives
                // IncompatibleLeftRightOperands.
                IFunctionBlockParameterElement fbParameter = AnalyzingInstruction.LeftOperand.IsFunctionBlock
                    ? OperandHelper.FindFunctionBlockParameter(AnalyzingInstruction.LeftOperand.FunctionBlock)
                    : null;
                if (fbParameter == null || !string.Equals(fbParameter.VisibleName, "Axis", StringComparison.InvariantCultureIgnoreCase))
                {
                    RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                }
            }    
        }

        protected override void RaiseError(LadderValidationStates state)
        {
            // Only these two states add results; any other state is ignored.
            switch (state)
            {
                case LadderValidationStates.InvalidLeftOperand:
                    ResultsHelper.AddResult(state, new string[] { AnalyzingInstruction.LeftOperand.ToString(UseSymbols) });
                    break;

                case LadderValidationStates.IncompatibleLeftRightOperands:
                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                        new string[] { AnalyzingInstruction.LeftOperand.ToString(UseSymbols), AnalyzingInstruction.RightOperand.ToString(UseSymbols) });
                    break;
            }
        }
    }
}
