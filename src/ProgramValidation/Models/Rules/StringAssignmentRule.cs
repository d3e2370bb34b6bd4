/*
 * Flags assigning a string to a memory word range when the range is not longer than the string. It
 * reports InvalidTableLenForString with the left operand's text and the string's length.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class StringAssignmentRule :Rule
    {
        public StringAssignmentRule()
        {
            IsRelevantFor = RuleAbout.Sets;
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // The test uses <=, so equal lengths fail. For example, a range of length 5 with a
            // string of length 5 is flagged, while a range of length 6 passes.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison && binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryWordRange && binaryInstruction.RightOperand.OperandType == SimpleOperandType.Strings && binaryInstruction.LeftOperand.Variable.Length <= binaryInstruction.RightOperand.Variable.Length)
            {
                // check if lengths differ, the left operand table need to be longer than the static string right.
                ResultsHelper.AddResult(LadderValidationStates.InvalidTableLenForString,
                    binaryInstruction.LeftOperand.ToString(this.UseSymbols),
                    binaryInstruction.RightOperand.Variable.Length.ToString());
            }

            return ResultsHelper.Results;
        }
    }
}
