/*
 * Reports syntax errors for instructions that are not binary and did not parse as a valid unary
 * instruction. Apply walks down the operand's structure: a missing operator or operand, an invalid
 * simple operand, an expression that was never built, a binary expression checked side by side, a
 * unary expression checked operand by operand, a symbol, and finally a fallback. Operands inside
 * an expression are classified in a fixed order: variable or function block, then value, then
 * symbol, then by whether their text is empty. When an operand is missing or the text could not be
 * built into an expression, the instruction validator manager is asked for a format hint, which is
 * added as an extra result if it is non-empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{

    [Description("{$ValidationRule.UnarySyntaxRule}")]
    public class UnarySyntaxRule : Rule
    {
        public UnarySyntaxRule()
        {      
            IsRelevantFor = RuleAbout.None;
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // Results from the base rule are kept; this rule only adds to them.
            base.Apply(binaryInstruction);

            // Binary instructions, and unary instructions that parsed as valid, get no results
            // from this rule.
            if (!binaryInstruction.IsBinary && !binaryInstruction.IsValidUnaryInstruction)
            {
                // With no operator or no operand there is nothing finer to inspect, so the whole
                // instruction text is reported; this null test also guards every SingleOperand
                // access below.
                if (binaryInstruction.UnaryInstructionOperator == UnaryInstructionOperator.None || binaryInstruction.SingleOperand == null)
                {
                    ResultsHelper.AddResult(LadderValidationStates.SyntaxExpressionError, binaryInstruction.ToString(UseSymbols));
                }
                else if (!binaryInstruction.SingleOperand.IsValid)
                {
                    // A simple operand (variable, function block or value) that is invalid gets a
                    // single result carrying its own text, with no further breakdown.
                    if ((binaryInstruction.SingleOperand.IsVariable || binaryInstruction.SingleOperand.IsFunctionBlock || binaryInstruction.SingleOperand.IsValue))
                    {
                        // Invalid operand
                        ResultsHelper.AddResult(LadderValidationStates.InvalidOperand, binaryInstruction.SingleOperand.ToString(UseSymbols));
                    }
                    else
                    {
                        // Operand is an expression

                        if (binaryInstruction.SingleOperand.IsExpression)
                        {

                            // The operand is flagged as an expression but no expression object
                            // exists, so only its text is available: a generic element error, plus
                            // a format hint when StringFormat returns non-empty text for that
                            // text.
                            if (binaryInstruction.SingleOperand.Expression == null)
                            {
                                // Error
                                ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError, binaryInstruction.SingleOperand.ToString(UseSymbols));

                                string stringFormat = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.SingleOperand.ToString(UseSymbols));
                                if (!string.IsNullOrEmpty(stringFormat))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, stringFormat);
                                }

                            }
                            else if (binaryInstruction.SingleOperand.Expression.IsBinary)
                            {
                                // Left operand
                                if (binaryInstruction.SingleOperand.Expression.LeftOperand == null)
                                {
                                    // The left and right sides are checked independently, so one
                                    // instruction can record results for both; a null side is
                                    // reported with the whole operand text because the side itself
                                    // has no text.
                                    ResultsHelper.AddResult(LadderValidationStates.MissingLeftOperand, binaryInstruction.SingleOperand.ToString(UseSymbols));
                                }
                                else if (!binaryInstruction.SingleOperand.Expression.LeftOperand.IsValid)
                                {
                                    // Inside an expression, an invalid variable or function block
                                    // is an element error, a value is an invalid number, and a
                                    // symbol is an invalid symbol.
                                    if ((binaryInstruction.SingleOperand.Expression.LeftOperand.IsVariable || binaryInstruction.SingleOperand.Expression.LeftOperand.IsFunctionBlock))
                                    {
                                        // Invalid operand
                                        ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError, binaryInstruction.SingleOperand.Expression.LeftOperand.ToString(UseSymbols));
                                    }
                                    else if (binaryInstruction.SingleOperand.Expression.LeftOperand.IsValue)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, binaryInstruction.SingleOperand.Expression.LeftOperand.ToString(UseSymbols));
                                    }
                                    else if (binaryInstruction.SingleOperand.Expression.LeftOperand.IsSymbol)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol, binaryInstruction.SingleOperand.Expression.LeftOperand.ToString(UseSymbols));
                                    }
                                    else
                                    {
                                        var leftExpression = binaryInstruction.SingleOperand.Expression.LeftOperand.ToString(UseSymbols);
                                        // This is the fallback for other operand shapes. A left
                                        // side whose text is "" records MissingLeftOperand with
                                        // "", which also triggers the format hint below; non-empty
                                        // text records InvalidLeftOperand instead.
                                        ResultsHelper.AddResult(string.IsNullOrEmpty(leftExpression) ? LadderValidationStates.MissingLeftOperand : LadderValidationStates.InvalidLeftOperand, leftExpression); // "{0}" expression is invalid.
                                    }
                                }
                                // Right operand
                                if (binaryInstruction.SingleOperand.Expression.RightOperand == null)
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.MissingRightOperand, binaryInstruction.SingleOperand.ToString(UseSymbols));
                                }
                                else if (!binaryInstruction.SingleOperand.Expression.RightOperand.IsValid)
                                {
                                    if ((binaryInstruction.SingleOperand.Expression.RightOperand.IsVariable || binaryInstruction.SingleOperand.Expression.RightOperand.IsFunctionBlock))
                                    {
                                        // Invalid operand
                                        ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError, binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols));
                                    }
                                    else if (binaryInstruction.SingleOperand.Expression.RightOperand.IsValue)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols));
                                    }
                                    else if (binaryInstruction.SingleOperand.Expression.RightOperand.IsSymbol)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol, binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols));
                                    }
                                    else
                                    {
                                        var rightExpression = binaryInstruction.SingleOperand.Expression.RightOperand.ToString(UseSymbols);
                                        // The same empty-text rule as on the left side chooses
                                        // between MissingRightOperand and InvalidRightOperand.
                                        ResultsHelper.AddResult(string.IsNullOrEmpty(rightExpression) ? LadderValidationStates.MissingRightOperand : LadderValidationStates.InvalidRightOperand, rightExpression); // "{0}" expression is invalid.
                                    }
                                }

                                // When either side is missing, the validator manager is asked for
                                // the expected form of the binary operator; a null or empty answer
                                // adds nothing.
                                if (ResultsHelper.Contains(LadderValidationStates.MissingLeftOperand) || ResultsHelper.Contains(LadderValidationStates.MissingRightOperand))
                                {
                                    string stringFormat = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.SingleOperand.Expression.BinaryExpressionOperator);
                                    if (!string.IsNullOrEmpty(stringFormat))
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, stringFormat);
                                    }
                                }
                            }
                            else
                            {
                                // not binary ; unary

                                // Non composite operand
                                if (!binaryInstruction.SingleOperand.Expression.SingleOperand.Any())
                                {
                                    // A unary expression with an empty operand list is reported as
                                    // a missing operand against the whole operand text.
                                    ResultsHelper.AddResult(LadderValidationStates.MissingOperand, binaryInstruction.SingleOperand.ToString(UseSymbols));
                                }
                                else
                                {
                                    // Operand(s) validity
                                    foreach (ComposedOperand composedOperand in binaryInstruction.SingleOperand.Expression.SingleOperand)
                                    {
                                        // Each invalid operand in the list is reported separately,
                                        // so one expression can produce several results; valid
                                        // operands are skipped.
                                        if (!composedOperand.IsValid)
                                        {
                                            if ((composedOperand.IsVariable || composedOperand.IsFunctionBlock))
                                            {
                                                // Invalid operand
                                                ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError, composedOperand.ToString(UseSymbols));
                                            }
                                            else if (composedOperand.IsValue)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, composedOperand.ToString(UseSymbols));
                                            }
                                            else if (composedOperand.IsSymbol)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol, composedOperand.ToString(UseSymbols));
                                            }
                                            else
                                            {
                                                var singleOperand = composedOperand.ToString(UseSymbols);
                                                // An operand whose text is empty counts as missing,
                                                // which the check after the loop also picks up.
                                                ResultsHelper.AddResult(string.IsNullOrEmpty(singleOperand) ? LadderValidationStates.MissingOperand : LadderValidationStates.InvalidOperand, singleOperand); // "{0}" expression is invalid.
                                            }
                                        }
                                    }
                                }
                                // This check sits after both branches, so the unary operator's
                                // format hint is looked up whenever MissingOperand has been
                                // recorded: when the list is empty, or when an operand's text is
                                // empty.
                                if (ResultsHelper.Contains(LadderValidationStates.MissingOperand))
                                {
                                    string stringFormat = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator);
                                    if (!string.IsNullOrEmpty(stringFormat))
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, stringFormat);
                                    }
                                }
                            }
                        }
                        else if (binaryInstruction.SingleOperand.IsSymbol)
                        {
                            // A top-level symbol that failed validation is reported as an invalid
                            // symbol, without a format hint.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol, binaryInstruction.SingleOperand.ToString(UseSymbols));
                        }
                        else
                        {
                            var expression = binaryInstruction.SingleOperand.ToString(UseSymbols);
                            // This is the last resort for operand shapes not matched above: empty
                            // text gives MissingOperand, otherwise InvalidOperand, and in both
                            // cases a format hint for the operand text is looked up.
                            ResultsHelper.AddResult(string.IsNullOrEmpty(expression) ? LadderValidationStates.MissingOperand : LadderValidationStates.InvalidOperand, expression); // "{0}" expression is invalid.

                            string stringFormat = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.SingleOperand.ToString(UseSymbols));
                            if (!string.IsNullOrEmpty(stringFormat))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, stringFormat);
                            }

                        }
                    }
                }
            }

            return ResultsHelper.Results;
        }
    }
}
