/*
 * Range-checks integer values assigned to a schedule function block, picking the bounds from the
 * block's extension, matched case-insensitively. Days take 1 to 31, months 1 to 12, hours 0 to 23,
 * minutes 0 to 59 and DOW 0 to 127, with each start and end pair sharing a range. Any other
 * extension is accepted without a check. The value is re-parsed from its text, so text that does
 * not parse as an Int32 is reported as InvalidRightOperand rather than out of range.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class ScheduleBlockRule : Rule
    {
        public ScheduleBlockRule()
        {
            IsRelevantFor = RuleAbout.Sets;
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Only a valid, non-comparison assignment of an integer literal to a schedule block is
            // checked; everything else returns the base results.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison && binaryInstruction.LeftOperand.OperandType == SimpleOperandType.ScheduleFunctionBlock && binaryInstruction.RightOperand.IsValue && binaryInstruction.RightOperand.Value.IsInteger)
            {
                string extension = binaryInstruction.LeftOperand.FunctionBlock.Extension;
                // The bounds are checked on the integer parsed back from the value's text, not on
                // the value object itself.
                string valueString = binaryInstruction.RightOperand.Value.ToString();

                // For example, assigning 32 to STARTDAY or to startday adds ValueOutOfBounds with
                // "32", "1" and "31".
                if (extension.Equals("STARTDAY", StringComparison.InvariantCultureIgnoreCase) || extension.Equals("ENDDAY", StringComparison.InvariantCultureIgnoreCase))
                {
                    int value;

                    // A value beyond the Int32 range, such as 3000000000, fails TryParse and is
                    // reported as invalid, not out of bounds.
                    if (!int.TryParse(valueString, out value))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidRightOperand, valueString);
                    }
                    else
                    {
                        if (value < 1 || value > 31)
                        {
                            // The offending text and both inclusive bounds are passed as strings
                            // to the message.
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, valueString, "1", "31");
                        }
                    }
                }
                else if (extension.Equals("STARTMONTH", StringComparison.InvariantCultureIgnoreCase) || extension.Equals("ENDMONTH",StringComparison.InvariantCultureIgnoreCase))
                {
                    int value;

                    if (!int.TryParse(valueString, out value))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidRightOperand, valueString);
                    }
                    else
                    {
                        if (value < 1 || value > 12)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, valueString, "1", "12");
                        }
                    }
                }
                else if (extension.Equals("STARTHOUR", StringComparison.InvariantCultureIgnoreCase) || extension.Equals("ENDHOUR", StringComparison.InvariantCultureIgnoreCase))
                {
                    int value;

                    if (!int.TryParse(valueString, out value))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidRightOperand, valueString);
                    }
                    else
                    {
                        // Hours start at 0, unlike days and months, so 0 passes and 24 fails.
                        if (value < 0 || value > 23)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, valueString, "0", "23");
                        }
                    }
                }
                else if (extension.Equals("STARTMIN", StringComparison.InvariantCultureIgnoreCase) || extension.Equals("ENDMIN",StringComparison.InvariantCultureIgnoreCase))
                {
                    int value;

                    if (!int.TryParse(valueString, out value))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidRightOperand, valueString);
                    }
                    else
                    {
                        if (value < 0 || value > 59)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, valueString, "0", "59");
                        }
                    }
                }
                else if(extension.Equals("DOW", StringComparison.InvariantCultureIgnoreCase))
                {
                    int value;

                    if (!int.TryParse(valueString, out value))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidRightOperand, valueString);
                    }
                    else
                    {
                        // For example, 128 fails and 0 passes.
                        if (value < 0 || value > 127)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, valueString, "0", "127");
                        }
                    }
                }
            }

            return ResultsHelper.Results;
        }
    }
}
