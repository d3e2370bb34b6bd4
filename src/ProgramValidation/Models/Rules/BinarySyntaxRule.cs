/*
 * Turns a binary instruction that fails validation into specific syntax results, and flags certain
 * operators nested inside one that passes. Apply runs the base step, then, only for binary
 * instructions, checks the operator, the left operand, the right operand and, when the right
 * operand is an expression, that expression's own operands. Each fault adds one result to the
 * inherited ResultsHelper, labelled with text from ToString(UseSymbols). Extra InvalidFormat hints
 * come from an IInstructionValidatorManager resolved through ServiceLocator.Current at each use.
 * Results accumulate, and later Contains checks read what earlier steps added, so the order of the
 * steps matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Derived from Rule, from which it takes UseSymbols, ResultsHelper and the base Apply step
    /// used below.
    /// </summary>
    public class BinarySyntaxRule : Rule
    {
        public BinarySyntaxRule()
        {
            IsRelevantFor = RuleAbout.None;
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base Apply runs before any result is added here; its return value is ignored,
            // and the method returns ResultsHelper.Results at the end.
            base.Apply(binaryInstruction);

            // Instructions that are not binary get no checks here and fall straight through to the
            // return of whatever ResultsHelper already holds.
            if (binaryInstruction.IsBinary)
            {
                // There are two paths: an invalid instruction is diagnosed part by part, while a
                // valid one is still screened for operators not allowed inside it (the else branch
                // further down).
                if (!binaryInstruction.IsValidBinaryInstruction)
                {

                    // Without an operator the operands are not examined at all: a single
                    // SyntaxExpressionError carrying the whole instruction text is the only result
                    // from this branch.
                    if (binaryInstruction.BinaryInstructionOperator == BinaryInstructionOperator.None)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.SyntaxExpressionError, binaryInstruction.ToString(UseSymbols));
                    }
                    else
                    {
                        // The left and right operands are checked independently, so one
                        // instruction can yield results for both sides; e.g. a null left operand
                        // plus an invalid value on the right give MissingLeftOperand, then
                        // InvalidNumber.
                        if (binaryInstruction.LeftOperand == null)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.MissingLeftOperand, binaryInstruction.ToString(UseSymbols));
                        }
                        else if (!binaryInstruction.LeftOperand.IsValid)
                        {
                            // Variables, function blocks and expressions share SyntaxElementError;
                            // unlike on the right side, a left expression is not opened up to
                            // check its inner operands.
                            if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock || binaryInstruction.LeftOperand.IsExpression)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError, binaryInstruction.LeftOperand.ToString(UseSymbols));

                                if (binaryInstruction.LeftOperand.IsExpression)
                                {
                                    // StringFormat turns the operand text into a format hint; a
                                    // null or empty hint is not reported, so at most one
                                    // InvalidFormat follows the SyntaxElementError.
                                    string invalidFormat = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.LeftOperand.ToString(UseSymbols));
                                    if (!string.IsNullOrEmpty(invalidFormat))
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, invalidFormat);
                                    }
                                }
                            }
                            else if (binaryInstruction.LeftOperand.IsValue)
                            {
                                // This is reached only for an invalid operand whose IsVariable,
                                // IsFunctionBlock and IsExpression are all false, because the
                                // kinds are tried in this order.
                                ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            else if (binaryInstruction.LeftOperand.IsSymbol)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            else
                            {
                                // We take the InvalidNumber/InvalidSymbol errors into account to have concrete results on which part of the expression is invalid
                                string operand = binaryInstruction.LeftOperand.ToString(UseSymbols);
                                // An operand matching no known kind is reported by its text: empty
                                // text counts as missing, so "" gives MissingLeftOperand, while
                                // any other text gives InvalidLeftOperand.
                                ResultsHelper.AddResult(string.IsNullOrEmpty(operand) ? LadderValidationStates.MissingLeftOperand : LadderValidationStates.InvalidLeftOperand, operand);

                                // Try to build the invalid format of the expression
                                string invalidFormat = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.LeftOperand.ToString(UseSymbols));
                                // The format hint is still tried here, so an unrecognised left
                                // operand can produce two results: the operand error above and an
                                // InvalidFormat.
                                if (!string.IsNullOrEmpty(invalidFormat))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, invalidFormat);
                                }
                            }
                        }

                        // The right operand is checked even when the left side already failed, so
                        // results for both sides come out of one pass.
                        if (binaryInstruction.RightOperand == null)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.MissingRightOperand, binaryInstruction.ToString(UseSymbols));
                        }
                        else if (!binaryInstruction.RightOperand.IsValid)
                        {
                            // IsExpression is not part of this group: an invalid right-hand
                            // expression falls through to the branch below, which inspects the
                            // nested expression.
                            if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError, binaryInstruction.RightOperand.ToString(UseSymbols));
                            }
                            else if (binaryInstruction.RightOperand.IsValue)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, binaryInstruction.RightOperand.ToString(UseSymbols));
                            }
                            else if (binaryInstruction.RightOperand.IsSymbol)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol, binaryInstruction.RightOperand.ToString(UseSymbols));
                            }
                            else
                                // right operand is (binary) expression!!
                                if (binaryInstruction.RightOperand.IsExpression)
                                {
                                    // expression could not be instanciated
                                    if (binaryInstruction.RightOperand.Expression == null)
                                    {
                                        // A right operand flagged as an expression but holding a
                                        // null Expression cannot be inspected further, so it is
                                        // reported as a whole with SyntaxElementError and a
                                        // possible format hint.
                                        ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError, binaryInstruction.RightOperand.ToString(UseSymbols));
                                        string invalidFormat = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.RightOperand.ToString(UseSymbols));
                                        if (!string.IsNullOrEmpty(invalidFormat))
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, invalidFormat);
                                        }
                                    }
                                    // binary operator
                                    else if (binaryInstruction.RightOperand.Expression.IsBinary)
                                    {
                                        // Inside a nested binary expression, its left operand is
                                        // reported under the Op2 states and its right operand
                                        // under the Op3 states, apart from the outer right-operand
                                        // states.
                                        if (binaryInstruction.RightOperand.Expression.LeftOperand == null)
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.MissingOp2RightOperand, binaryInstruction.RightOperand.Expression.ToString(UseSymbols));
                                        }
                                        else if (!binaryInstruction.RightOperand.Expression.LeftOperand.IsValid)
                                        {
                                            // The kinds are tried in the same order as for the
                                            // outer operands: variable or function block, then
                                            // value, then symbol, then the fallback based on text.
                                            if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable || binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError,
                                                    binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                                            }
                                            else if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.InvalidNumber,
                                                    binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                                            }
                                            else if (binaryInstruction.RightOperand.Expression.LeftOperand.IsSymbol)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol,
                                                    binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                                            }
                                            else
                                            {
                                                // We take the InvalidNumber/InvalidSymbol errors into account to have concrete results on which part of the expression is invalid
                                                string invalidNumber = binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols);
                                                // Empty text maps to MissingOp2RightOperand, which
                                                // later triggers the InvalidFormat hint; non-empty
                                                // text gives InvalidOp2RightOperand and no hint of
                                                // its own.
                                                ResultsHelper.AddResult(string.IsNullOrEmpty(invalidNumber) ? LadderValidationStates.MissingOp2RightOperand : LadderValidationStates.InvalidOp2RightOperand, invalidNumber);
                                            }
                                        }

                                        // The inner right operand is checked whatever the inner
                                        // left operand's outcome, so both inner sides can be
                                        // reported together.
                                        if (binaryInstruction.RightOperand.Expression.RightOperand == null)
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.MissingOp3RightOperand, binaryInstruction.RightOperand.Expression.ToString(UseSymbols));
                                        }
                                        else if (!binaryInstruction.RightOperand.Expression.RightOperand.IsValid)
                                        {
                                            if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable ||
                                                binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError,
                                                    binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                                            }
                                            else if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.InvalidNumber,
                                                    binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                                            }
                                            else if (binaryInstruction.RightOperand.Expression.RightOperand.IsSymbol)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol,
                                                    binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                                            }
                                            else
                                            {
                                                // We take the InvalidNumber/InvalidSymbol errors into account to have concrete results on which part of the expression is invalid
                                                string invalidNumber = binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols);
                                                // This mirrors the Op2 fallback: empty text gives
                                                // MissingOp3RightOperand, any other text gives
                                                // InvalidOp3RightOperand.
                                                ResultsHelper.AddResult(string.IsNullOrEmpty(invalidNumber) ? LadderValidationStates.MissingOp3RightOperand : LadderValidationStates.InvalidOp3RightOperand, invalidNumber);
                                            }
                                        }


                                        // Contains looks at every result collected so far, not
                                        // just this branch, so a missing Op2 or Op3 operand from
                                        // either check above yields one InvalidFormat. That hint
                                        // is built from the nested expression's operator rather
                                        // than from operand text, since a missing operand has no
                                        // text to format.
                                        if (ResultsHelper.Contains(LadderValidationStates.MissingOp2RightOperand) || ResultsHelper.Contains(LadderValidationStates.MissingOp3RightOperand))
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.RightOperand.Expression.BinaryExpressionOperator));
                                        }

                                    }
                                    // Unary Expression
                                    else
                                    {
                                        // A unary expression with no operands at all is reported
                                        // once as MissingOp2RightOperand, labelled with the
                                        // expression's own text.
                                        if (!binaryInstruction.RightOperand.Expression.SingleOperand.Any())
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.MissingOp2RightOperand,
                                                binaryInstruction.RightOperand.Expression.ToString(UseSymbols));
                                        }
                                        else
                                        {
                                            // Each operand of the unary expression is checked on
                                            // its own, so several invalid operands produce several
                                            // results; the fallback uses the Op2 states.
                                            foreach (ComposedOperand operand2 in binaryInstruction.RightOperand.Expression.SingleOperand)
                                            {
                                                if (!operand2.IsValid)
                                                {
                                                    if (operand2.IsVariable || operand2.IsFunctionBlock)
                                                    {
                                                        ResultsHelper.AddResult(LadderValidationStates.SyntaxElementError, operand2.ToString(UseSymbols));
                                                    }
                                                    else if (operand2.IsValue)
                                                    {
                                                        ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, operand2.ToString(UseSymbols));
                                                    }
                                                    else if (operand2.IsSymbol)
                                                    {
                                                        ResultsHelper.AddResult(LadderValidationStates.InvalidSymbol, operand2.ToString(UseSymbols));
                                                    }
                                                    else
                                                    {
                                                        // We take the InvalidNumber/InvalidSymbol errors into account to have concrete results on which part of the expression is invalid
                                                        string invalidNumber = operand2.ToString(UseSymbols);
                                                        ResultsHelper.AddResult(string.IsNullOrEmpty(invalidNumber) ? LadderValidationStates.MissingOp2RightOperand : LadderValidationStates.InvalidOp2RightOperand, invalidNumber);
                                                    }
                                                }
                                            }
                                        }

                                        // Either an empty operand list or an operand with empty
                                        // text adds MissingOp2RightOperand, which leads to one
                                        // InvalidFormat built from the unary operator.
                                        if (ResultsHelper.Contains(LadderValidationStates.MissingOp2RightOperand))
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.RightOperand.Expression.UnaryExpressionOperator));
                                        }
                                    }
                                }
                                else // right operand uncorrect
                                {
                                    // We take the InvalidNumber/InvalidSymbol errors into account to have concrete results on which part of the expression is invalid
                                    string invalidNumber = binaryInstruction.RightOperand.ToString(UseSymbols);
                                    // A right operand of no recognised kind and not an expression
                                    // is reported by its text: empty gives MissingRightOperand,
                                    // anything else InvalidRightOperand, followed by an optional
                                    // format hint.
                                    ResultsHelper.AddResult(string.IsNullOrEmpty(invalidNumber) ? LadderValidationStates.MissingRightOperand : LadderValidationStates.InvalidRightOperand, invalidNumber);

                                    // Try to build the invalid format of the expression
                                    string invalidFormat = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().StringFormat(binaryInstruction.RightOperand.ToString(UseSymbols));
                                    if (!string.IsNullOrEmpty(invalidFormat))
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidFormat, invalidFormat);
                                    }
                                }
                        }
                    }
                }
                else
                {
                    // For a valid instruction, Increment, Decrement and Pid unary expressions
                    // nested as operands are rejected, as are Sort, RotateLeft and RotateRight
                    // binary ones. This branch reads LeftOperand and RightOperand directly,
                    // relying on a valid instruction having both set.
                    if (binaryInstruction.LeftOperand.IsExpression && !binaryInstruction.LeftOperand.Expression.IsBinary)
                    {
                        if (binaryInstruction.LeftOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Increment
                            || binaryInstruction.LeftOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Decrement
                            || binaryInstruction.LeftOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Pid)
                        {
                            // Each of the four checks adds SyntaxExpressionError only when none is
                            // present yet, so e.g. a Sort on the left and an Increment on the
                            // right still yield a single entry.
                            if (!ResultsHelper.Contains(LadderValidationStates.SyntaxExpressionError))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.SyntaxExpressionError, binaryInstruction.ToString(UseSymbols));
                            }
                        }
                    }

                    // The same unary operator screen is applied to the right operand.
                    if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary)
                    {
                        if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Increment
                            || binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Decrement
                            || binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Pid)
                        {
                            if (!ResultsHelper.Contains(LadderValidationStates.SyntaxExpressionError))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.SyntaxExpressionError, binaryInstruction.ToString(UseSymbols));
                            }
                        }
                    }

                    // Binary expressions nested as operands are screened by
                    // BinaryExpressionOperator, separately from the unary screens above.
                    if (binaryInstruction.LeftOperand.IsExpression && binaryInstruction.LeftOperand.Expression.IsBinary)
                    {
                        if (binaryInstruction.LeftOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Sort
                           || binaryInstruction.LeftOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.RotateLeft
                           || binaryInstruction.LeftOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.RotateRight)
                        {
                            if (!ResultsHelper.Contains(LadderValidationStates.SyntaxExpressionError))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.SyntaxExpressionError, binaryInstruction.ToString(UseSymbols));
                            }
                        }
                    }

                    if (binaryInstruction.RightOperand.IsExpression && binaryInstruction.RightOperand.Expression.IsBinary)
                    {
                        if (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Sort
                            || binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.RotateLeft
                            || binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.RotateRight)
                        {
                            if (!ResultsHelper.Contains(LadderValidationStates.SyntaxExpressionError))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.SyntaxExpressionError, binaryInstruction.ToString(UseSymbols));
                            }
                        }
                    }
                }

            }

            // The list returned is ResultsHelper's own collection, holding the results added above
            // in the order they were added.
            return ResultsHelper.Results;
        }
    }
}
