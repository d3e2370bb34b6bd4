/*
 * Validates non-comparison instructions in which either side is a PTO motion table reference. A
 * motion table reference may not be the target of an assignment. When it is the source, the target
 * must be a function block parameter whose visible name is Table, ignoring case. Execute raises at
 * most one error, and RaiseError records the offending operand texts, written with symbols when
 * UseSymbols is set.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Pto
{
    public class PtoFbMotionTableParameterAssignmentRule : FbRuleBase
    {
        public PtoFbMotionTableParameterAssignmentRule()
        {
            IsRelevantFor = RuleAbout.Sets;
        }

        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Execute only runs when a motion table reference appears on at least one side.
            return base.IsActive(binaryInstruction) && 
                   !binaryInstruction.IsValidComparison &&
                   (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.PtoMtRef ||
                    binaryInstruction.RightOperand.OperandType == SimpleOperandType.PtoMtRef);        
        }

        protected override void Execute()
        {
            // A plain MotionTable variable is not a valid left operand
            if (AnalyzingInstruction.LeftOperand.OperandType == SimpleOperandType.PtoMtRef)
            {
                // Returning keeps an instruction with motion table references on both sides to one
                // InvalidLeftOperand result.
                RaiseError(LadderValidationStates.InvalidLeftOperand);
                return;
            }

            // A plain MotionTable variable should be used with a parameter of this type
            if (AnalyzingInstruction.RightOperand.OperandType == SimpleOperandType.PtoMtRef)
            {
                // A non-function-block target yields null and fails the test below. For example, a
                // memory word receiving a motion table reference gives
                // IncompatibleLeftRightOperands.
                IFunctionBlockParameterElement fbParameter = AnalyzingInstruction.LeftOperand.IsFunctionBlock
                    ? OperandHelper.FindFunctionBlockParameter(AnalyzingInstruction.LeftOperand.FunctionBlock)
                    : null;
                if (fbParameter == null || !string.Equals(fbParameter.VisibleName, "Table", StringComparison.InvariantCultureIgnoreCase))
                {
                    RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                }
            }    
        }

        protected override void RaiseError(LadderValidationStates state)
        {
            // States other than these two add no result.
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
