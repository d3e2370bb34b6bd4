/*
 * Finds hexadecimal literals among an instruction's operands that HexaHelper rejects, and records
 * them as results. Apply passes operands to CheckValue and CheckHexadecimal: the two sides of a
 * valid binary instruction, the inner operands of a right-hand expression, and those of a valid
 * unary instruction's expression operand. CheckHexadecimal adds MalformedValue for text HexaHelper
 * does not recognise as hexadecimal. It adds InvalidNumber when neither the short nor the int
 * conversion succeeds.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class ValueRule : Rule
    {
        #region Methods
        public ValueRule()
        {
            IsRelevantFor = RuleAbout.None;
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // This is assigned after base.Apply, so it overrides any value that call left in
            // UseSymbols.
            UseSymbols = false;

            // The binary and unary checks are two independent ifs, so an instruction reporting
            // both flags goes through both.
            if (binaryInstruction.IsValidBinaryInstruction)
            {
                CheckValue(binaryInstruction.LeftOperand);
                CheckHexadecimal(binaryInstruction.LeftOperand);

                CheckValue(binaryInstruction.RightOperand);
                CheckHexadecimal(binaryInstruction.RightOperand);

                // Only the right operand's expression is descended into; a left operand that is an
                // expression is checked only as a whole above.
                if (binaryInstruction.RightOperand.IsExpression)
                {
                    // Expression determined as Binary Expression
                    if (binaryInstruction.RightOperand.Expression.IsBinary)
                    {
                        CheckValue(binaryInstruction.RightOperand.Expression.LeftOperand);
                        CheckHexadecimal(binaryInstruction.RightOperand.Expression.LeftOperand);

                        CheckValue(binaryInstruction.RightOperand.Expression.RightOperand);
                        CheckHexadecimal(binaryInstruction.RightOperand.Expression.RightOperand);
                    }
                    // Expression determined as Unary Expression
                    else
                    {
                        foreach (ComposedOperand composedOperand in binaryInstruction.RightOperand.Expression.SingleOperand)
                        {
                            CheckValue(composedOperand);
                            CheckHexadecimal(composedOperand);
                        }
                    }
                }
            }

            // For a unary instruction only an expression operand is inspected, through its inner
            // operands; a plain single operand adds nothing here.
            if (binaryInstruction.IsValidUnaryInstruction)
            {
                if (binaryInstruction.SingleOperand.IsExpression)
                {
                    // Expression determined as Binary Expression
                    if (binaryInstruction.SingleOperand.Expression.IsBinary)
                    {
                        CheckValue(binaryInstruction.SingleOperand.Expression.LeftOperand);
                        CheckHexadecimal(binaryInstruction.SingleOperand.Expression.LeftOperand);

                        CheckValue(binaryInstruction.SingleOperand.Expression.RightOperand);
                        CheckHexadecimal(binaryInstruction.SingleOperand.Expression.RightOperand);
                    }
                    // Expression determined as Unary Expression
                    else
                    {
                        foreach (ComposedOperand composedOperand in binaryInstruction.SingleOperand.Expression.SingleOperand)
                        {
                            CheckValue(composedOperand);
                            CheckHexadecimal(composedOperand);
                        }
                    }
                }
            }

            return ResultsHelper.Results;
        }

        /// <summary>
        /// Checks simple operands
        /// </summary>
        private void CheckValue(SimpleOperand simpleOperand)
        {
            if (simpleOperand.IsValid)
            {
                bool isValue = simpleOperand.IsValue;
            }
        }

        /// <summary>
        /// Checks simple operands
        /// </summary>
        private void CheckHexadecimal(SimpleOperand simpleOperand)
        {
            // Only valid value operands marked as hexadecimal are examined; decimal values and
            // invalid operands add no result here.
            if (simpleOperand.IsValid && simpleOperand.IsValue && simpleOperand.Value.IsHexadecimal)
            {
                // Text not recognised as hexadecimal is reported as MalformedValue and is not
                // converted at all.
                if (!HexaHelper.IsAHexadecimal(simpleOperand.Value.Hexadecimal))
                {
                    ResultsHelper.AddResult(LadderValidationStates.MalformedValue, simpleOperand.Value.ToString());
                }
                else
                {
                    short shortValue;
                    int intValue;
                    // HexaToDInt runs only when HexaToInt fails, because && short-circuits;
                    // InvalidNumber is added only when both return false, so a value accepted by
                    // either conversion passes and only the returned flags matter.
                    if (!HexaHelper.HexaToInt(simpleOperand.Value.Hexadecimal, out shortValue) &&
                        !HexaHelper.HexaToDInt(simpleOperand.Value.Hexadecimal, out intValue))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, simpleOperand.Value.ToString());
                    }
                }
            }
        }
        #endregion
    }
}
