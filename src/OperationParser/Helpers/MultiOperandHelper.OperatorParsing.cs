/*
 * Builds syntax-tree nodes for multi-operand expressions from token lists. Before that, it
 * rewrites token lists so that operator precedence is shown by explicit brackets.
 * ManageTokenPriority runs AddParenthesis once per operator group, and AddParenthesis uses
 * ExtractRightExpression and ExtractLeftExpression to find the operand spans around each matching
 * operator before inserting a bracket pair. The Parse methods each start from a Tokenizer
 * positioned at one operand or operator; bracketed argument lists are split with
 * SplitBinaryArguments, and each piece goes back through ParseExpression, so parsing recurses
 * through nested operators. Failures are reported as RuleResult entries, attached either to the
 * node inside a failed NodeParseResult or to the Errors of a TokenParseResult.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers
{
    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

    public static partial class MultiOperandHelper
    {
        #region Parse methods
        /// <summary>
        /// Turns the current token into a leaf node when it is an operand. The operand is accepted
        /// only when it is the whole token list, so a lone "a" succeeds while "a b" fails with an
        /// unexpected-token message naming the operand.
        /// </summary>
        public static NodeParseResult ParseOperand(Tokenizer tokenizer, bool allowTemporaryVariable)
        {
            var operandToken = tokenizer.CurrentToken as OperandToken;
            if (tokenizer.CurrentToken.TokenType == TokenType.Operand && operandToken != null)
            {
                // More than one token means something is left next to the operand that the caller
                // did not split off. The failed result still carries a node so the message can be
                // reported against it.
                if (tokenizer.Tokens.Count > 1)
                {
                    var operandNodeWithoutTmpVariable = new OperandNode(operandToken);
                    operandNodeWithoutTmpVariable.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { string.Format(LocalizationResources.MultiOperandUnexpectedToken, operandToken) } });
                    return new NodeParseResult { Success = false, Node = operandNodeWithoutTmpVariable };
                }

                // Indexed memory and constant words, double words and floats get the
                // temporary-variable node type, but only when the caller allows it. Otherwise they
                // fall back to a plain OperandNode.
                if (allowTemporaryVariable && IsOperandNodeWithTemporaryVariable(operandToken))
                {
                    return new NodeParseResult { Success = true, Node = new OperandNodeWithTemporaryVariable(operandToken) };
                }

                return new NodeParseResult { Success = true, Node = new OperandNode(operandToken) };
            }

            // Not an operand, so a result with nothing set is returned.
            return new NodeParseResult();
        }

        /// <summary>
        /// Parses a unary operator whose arguments are all the tokens after it. In bracketed form
        /// the remainder must start with a left bracket and end with a right bracket, and it must
        /// split into exactly ArgumentCount groups. The unbracketed form is accepted only for
        /// one-argument operators and must split into a single group.
        /// </summary>
        public static NodeParseResult ParseUnaryOperator(Tokenizer tokenizer, bool allowTemporaryVariable)
        {
            if (!tokenizer.EndOfList && tokenizer.CurrentToken.TokenType == TokenType.UnaryOperator)
            {
                var unaryToken = tokenizer.CurrentToken as UnaryExpressionToken;
                if (unaryToken != null)
                {
                    NodeParseResult result;
                    var unaryNode = new UnaryNode(unaryToken);
                    // Starts as a failure holding the node, so every early return below reports
                    // its message on this unary node. Success becomes true only after all
                    // arguments parse.
                    var resultToReturn = new NodeParseResult { Success = false, Node = unaryNode };

                    if (unaryToken.HasBracket)
                    {
                        // Takes everything from the token after the operator to the end. For [NOT,
                        // (, x, )] with the operator at 0 this is GetRange(1, 3) = [(, x, )].
                        var arguments = new Tokenizer(tokenizer.Tokens.GetRange(tokenizer.CurrentPosition + 1, tokenizer.Count - 1 - tokenizer.CurrentPosition));
                        if (arguments.Tokens.Any())
                        {
                            // Only the outer tokens are checked, so the operator's bracketed
                            // arguments must reach the end of the list; "NOT(x) y" is rejected
                            // here.
                            if (arguments.Tokens.First().TokenType != TokenType.LeftBracket || arguments.Tokens.Last().TokenType != TokenType.RightBracket)
                            {
                                unaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandUnaryOperatorBracketIssue } });
                                return resultToReturn;
                            }
                        }
                        else
                        {
                            unaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandUnaryOperatorBracketIssue } });
                            return resultToReturn;
                        }

                        var argumentGroup = SplitBinaryArguments(new Tokenizer(arguments.Tokens), true);
                        // A count mismatch, such as two groups for a one-argument operator, is
                        // reported as an argument issue rather than a bracket issue.
                        if (argumentGroup.Count == unaryToken.UnaryExpressionOperatorEntityOperator.ArgumentCount)
                        {
                            foreach (var containedArgument in argumentGroup)
                            {
                                result = ParseExpression(containedArgument, allowTemporaryVariable);
                                if (result.Success)
                                {
                                    unaryNode.ArgumentNode.Add(result.Node);
                                }
                                else
                                {
                                    // The argument's own failed result is returned instead of the
                                    // unary node, so the message points at the innermost failing
                                    // part. Arguments already parsed are dropped along with the
                                    // node.
                                    return result;
                                }
                            }

                            resultToReturn.Success = true;
                        }
                        else
                        {
                            unaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandUnaryOperatorArgumentIssue } });
                            return resultToReturn;
                        }
                    }
                    else if (unaryToken.UnaryExpressionOperatorEntityOperator.ArgumentCount == 1)
                    {
                        // Without brackets, the remaining tokens are split with the bracket flag
                        // off and must form exactly one argument.
                        var argumentGroups = new Tokenizer(tokenizer.Tokens.GetRange(tokenizer.CurrentPosition + 1, tokenizer.Count - 1 - tokenizer.CurrentPosition));
                        var arguments = SplitBinaryArguments(new Tokenizer(argumentGroups.Tokens), false);

                        if (arguments.Count == 1)
                        {
                            foreach (var containedArgument in arguments)
                            {
                                result = ParseExpression(containedArgument, allowTemporaryVariable);
                                if (result.Success)
                                {
                                    unaryNode.ArgumentNode.Add(result.Node);
                                }
                                else
                                {
                                    return result;
                                }
                            }

                            resultToReturn.Success = true;
                        }
                        else
                        {
                            unaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandUnaryOperatorArgumentIssue } });
                            return resultToReturn;
                        }
                    }
                    else
                    {
                        // Operators taking any number of arguments other than one have to be
                        // written with brackets, so this form is reported as a bracket issue.
                        unaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandUnaryOperatorBracketIssue } });
                        return resultToReturn;
                    }

                    return resultToReturn;
                }
            }

            return new NodeParseResult();
        }

        /// <summary>
        /// Parses a bracketed two-argument operator. The remainder after the operator must be one
        /// bracketed group that splits into exactly two arguments, which become LeftNode and
        /// RightNode.
        /// </summary>
        public static NodeParseResult ParseBinaryOperator(Tokenizer tokenizer, bool allowTemporaryVariable)
        {
            if (!tokenizer.EndOfList && tokenizer.CurrentToken.TokenType == TokenType.BinaryExpressionOperator)
            {
                var binaryToken = tokenizer.CurrentToken as BinaryExpressionToken;
                if (binaryToken != null)
                {
                    var binaryNode = new BinaryExpressionNode(binaryToken);
                    var resultToReturn = new NodeParseResult { Success = false, Node = binaryNode };

                    if (binaryToken.HasBracket)
                    {
                        var arguments = new Tokenizer(tokenizer.Tokens.GetRange(tokenizer.CurrentPosition + 1, tokenizer.Count - 1 - tokenizer.CurrentPosition));
                        if (arguments.Tokens.Any())
                        {
                            if (arguments.Tokens.First().TokenType != TokenType.LeftBracket || arguments.Tokens.Last().TokenType != TokenType.RightBracket)
                            {
                                binaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandBinaryOperatorBracketIssue } });
                                return resultToReturn;
                            }
                        }
                        else
                        {
                            binaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandBinaryOperatorBracketIssue } });
                            return resultToReturn;
                        }

                        var argumentGroup = SplitBinaryArguments(new Tokenizer(arguments.Tokens), true);
                        // Any other number of groups, including one or three, fails with an
                        // argument issue on the binary node.
                        if (argumentGroup.Count == 2)
                        {
                            var leftResult = ParseExpression(argumentGroup[0], allowTemporaryVariable);
                            // Both sides are parsed even when the left one fails.
                            var rightResult = ParseExpression(argumentGroup[1], allowTemporaryVariable);

                            resultToReturn.Success = leftResult.Success && rightResult.Success;
                            if (resultToReturn.Success)
                            {
                                binaryNode.LeftNode = leftResult.Node;
                                binaryNode.RightNode = rightResult.Node;
                            }
                            else if (!leftResult.Success)
                            {
                                return leftResult;
                            }
                            else if (!rightResult.Success)
                            {
                                return rightResult;
                            }
                        }
                        else
                        {
                            binaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandBinaryOperatorArgumentIssue } });
                            return resultToReturn;
                        }
                    }
                    else
                    {
                        // A binary operator without brackets is always rejected. The message is
                        // added, and control falls through to return the failed result.
                        binaryNode.RuleResults.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandBinaryOperatorBracketIssue } });
                    }

                    return resultToReturn;
                }
            }

            return new NodeParseResult();
        }
        #endregion

        #region Tokens helpers
        /// <summary>
        /// True for the six indexed word, double-word and float operand types, in both their memory
        /// and constant forms; every other operand type gives false.
        /// </summary>
        private static bool IsOperandNodeWithTemporaryVariable(OperandToken operandToken)
        {
            if (operandToken.SimpleOperand.OperandType == SimpleOperandType.MemoryWordIndex || operandToken.SimpleOperand.OperandType == SimpleOperandType.MemoryDoubleWordIndex || operandToken.SimpleOperand.OperandType == SimpleOperandType.MemoryFloatWordIndex ||
                operandToken.SimpleOperand.OperandType == SimpleOperandType.ConstantWordIndex || operandToken.SimpleOperand.OperandType == SimpleOperandType.ConstantDoubleWordIndex || operandToken.SimpleOperand.OperandType == SimpleOperandType.ConstantFloatWordIndex)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies precedence by bracketing operators one group at a time, in PriorityDictionary's
        /// enumeration order. A group handled earlier is wrapped first, so later groups see its
        /// bracketed spans as single operands and bind more loosely. The method stops at the first
        /// failing result and returns it.
        /// </summary>
        public static TokenParseResult ManageTokenPriority(IEnumerable<IToken> tokens)
        {
            var resultToReturn = new TokenParseResult { Success = true };
            resultToReturn.Tokens.AddRange(tokens);

            // Each pass feeds the token list produced by the previous pass into the next
            // AddParenthesis call.
            foreach (var priorityOperator in PriorityDictionary)
            {
                var priorityResult = AddParenthesis(resultToReturn, priorityOperator.Value);
                if (priorityResult.Success)
                {
                    resultToReturn = priorityResult;
                }
                else
                {
                    return priorityResult;
                }
            }

            return resultToReturn;
        }

        /// <summary>
        /// Scans left to right and wraps each binary operator whose operator is in filters,
        /// together with its left and right operands, in a bracket pair. For example, [a, +, b]
        /// with + in filters becomes [(, a, +, b, )].
        /// </summary>
        public static TokenParseResult AddParenthesis(TokenParseResult result, IList<BinaryExpressionOperator> filters)
        {
            var resultToReturn = new TokenParseResult { Success = true };
            var tokenizer = new Tokenizer(result.Tokens);

            while (!tokenizer.EndOfList)
            {
                var binaryToken = tokenizer.CurrentToken as BinaryExpressionToken;
                if (binaryToken != null && filters.Contains(binaryToken.BinaryExpressionOperatorEntityOperator.BinaryExpressionOperator))
                {
                    // Everything after and everything before the operator; the extractors decide
                    // how much of each side belongs to this operator.
                    var rightTokens = tokenizer.Tokens.GetRange(tokenizer.CurrentPosition + 1, tokenizer.Count - 1 - tokenizer.CurrentPosition);
                    var leftTokens = tokenizer.Tokens.GetRange(0, tokenizer.CurrentPosition);

                    var rightResult = ExtractRightExpression(new Tokenizer(rightTokens));
                    var leftResult = ExtractLeftExpression(new Tokenizer(leftTokens));

                    if (rightResult.Success && leftResult.Success)
                    {
                        // The right bracket is inserted first because it lies after the current
                        // position, which leaves the indices up to the operator unchanged for the
                        // left insert. With + at index 1 and a one-token right side, it goes at 1
                        // + 1 + 1 = 3, just past b.
                        tokenizer.Tokens.Insert(tokenizer.CurrentPosition + rightResult.Tokens.Count + 1, new RightBracketToken());
                        // In the example this is 1 - 1 = 0, before a, which pushes the operator
                        // one place right to index 2.
                        tokenizer.Tokens.Insert(tokenizer.CurrentPosition - leftResult.Tokens.Count, new LeftBracketToken());
                        // Together with the move at the bottom of the loop, this steps past the
                        // operator that the left bracket shifted forward, so the same operator is
                        // not wrapped again.
                        tokenizer.MoveForward(1);
                    }
                    else if (!leftResult.Success)
                    {
                        // The left side is checked first, so when both sides fail the left error
                        // is the one returned.
                        return leftResult;
                    }
                    else if (!rightResult.Success)
                    {
                        return rightResult;
                    }
                }

                tokenizer.MoveForward(1);
            }

            resultToReturn.Tokens.AddRange(tokenizer.Tokens);
            return resultToReturn;
        }

        /// <summary>
        /// Returns the tokens of the single operand that starts at the current position: a lone
        /// operand, a balanced bracket group, or a bracketed operator call together with its
        /// argument group. It fails on an empty list, on a leading right bracket, and on an
        /// operator without brackets.
        /// </summary>
        public static TokenParseResult ExtractRightExpression(Tokenizer tokenizer)
        {
            var resultToReturn = new TokenParseResult { Success = false };

            if (tokenizer.Count == 0)
            {
                return resultToReturn;
            }

            var brackets = new Stack<IToken>();
            // The first token always belongs to the expression; the switch decides what follows
            // it.
            var tokensToReturn = new List<IToken> { tokenizer.Tokens[tokenizer.CurrentPosition] };

            switch (tokenizer.Tokens[tokenizer.CurrentPosition].TokenType)
            {
                case TokenType.UnaryOperator:
                    var unExpToken = (UnaryExpressionToken)tokensToReturn.First();

                    // Unary operator have to use bracket
                    if (unExpToken.HasBracket)
                    {
                        // Recursing on the remainder picks up the operator's bracket group. For
                        // [NOT, (, x, ), +, y] this yields [NOT, (, x, )] and leaves "+ y"
                        // outside.
                        var innerResult = ExtractRightExpression(new Tokenizer(tokenizer.Tokens.GetRange(tokenizer.CurrentPosition + 1, tokenizer.Count - 1 - tokenizer.CurrentPosition)));
                        if (innerResult.Success)
                        {
                            tokensToReturn.AddRange(innerResult.Tokens);
                            break;
                        }
                        else
                        {
                            return innerResult;
                        }
                    }
                    else
                    {
                        resultToReturn.Errors.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { "Bad unary operator" } });
                        return resultToReturn;
                    }

                case TokenType.BinaryExpressionOperator:
                    var binExpToken = (BinaryExpressionToken)tokensToReturn.First();

                    // Binary operator have to use bracket
                    if (binExpToken.HasBracket)
                    {
                        var innerResult = ExtractRightExpression(new Tokenizer(tokenizer.Tokens.GetRange(tokenizer.CurrentPosition + 1, tokenizer.Count - 1 - tokenizer.CurrentPosition)));
                        if (innerResult.Success)
                        {
                            tokensToReturn.AddRange(innerResult.Tokens);
                            break;
                        }
                        else
                        {
                            return innerResult;
                        }
                    }
                    else
                    {
                        resultToReturn.Errors.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { "Bad binary operator" } });
                        return resultToReturn;
                    }

                // An operator directly followed by a closing bracket has no right operand, so this
                // fails without adding an error.
                case TokenType.RightBracket:
                    return resultToReturn;

                // Tracks bracket depth from the opening bracket until it returns to zero, which
                // locates the matching closing bracket.
                case TokenType.LeftBracket:
                    for (var i = tokenizer.CurrentPosition; i < tokenizer.Count; i++)
                    {
                        if (tokenizer.Tokens[i].TokenType == TokenType.LeftBracket)
                        {
                            brackets.Push(tokenizer.Tokens[i]);
                        }
                        else if (tokenizer.Tokens[i].TokenType == TokenType.RightBracket && brackets.Any())
                        {
                            brackets.Pop();
                        }

                        if (brackets.Count == 0)
                        {
                            // Adds the tokens after the opening bracket, up to and including the
                            // matching closing bracket. For [(, a, +, b, ), *, c], depth returns
                            // to zero at i = 4, so GetRange(1, 4) adds a, +, b and ), giving five
                            // tokens in all.
                            tokensToReturn.AddRange(tokenizer.Tokens.GetRange(tokenizer.CurrentPosition + 1, i - tokenizer.CurrentPosition));
                            break;
                        }
                    }

                    break;

                // A plain operand, or any other token type, is a one-token expression.
                case TokenType.Operand:
                default:
                    break;
            }

            resultToReturn.Success = true;
            resultToReturn.Tokens.AddRange(tokensToReturn);
            return resultToReturn;
        }
        #endregion
    }
}
