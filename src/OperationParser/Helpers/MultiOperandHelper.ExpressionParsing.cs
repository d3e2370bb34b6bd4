/*
 * Provides helpers that inspect token lists, split them and build expression trees from them.
 * ContainsUdfCall looks through the token lists of binary, unary or comparison instruction results
 * and collects the names of user-function tokens. SplitBinaryArguments cuts a token list at commas
 * that lie outside any brackets, giving one Tokenizer per argument. ParseExpression removes
 * parentheses that wrap the whole expression. It then splits at a top-level binary operator listed
 * in PriorityDictionary and recurses on both sides. If there is no such operator, it passes the
 * list to ParseOperand, ParseUnaryOperator or ParseBinaryOperator according to the first token.
 * The private predicates check bracket counts, function tokens that lack a bracket, operator kinds
 * and operand counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using BaseOperatorType = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities.BaseOperatorType;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers
{
    public static partial class MultiOperandHelper
    {
        #region isUdfCall
        /// <summary>
        /// Returns true when at least one examined token is a UnaryExpressionToken whose operator
        /// is a user function, with or without a return value. On a false result, udfNames is an
        /// empty list rather than null.
        /// </summary>
        public static bool ContainsUdfCall(InstructionTokenResult instructionTokenResult, out List<string> udfNames)
        {
            var contains = false;
            udfNames = new List<string>();
            if (instructionTokenResult is BinaryInstructionTokenResult)
            {
                // For a binary instruction only RightTokens is searched, so user functions in any
                // left-hand tokens are not reported.
                var unaryTokenList = (instructionTokenResult as BinaryInstructionTokenResult).RightTokens.OfType<UnaryExpressionToken>()
                    .Where(t => t.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue ||
                                t.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue);
                if (unaryTokenList.Any())
                {
                    // Names keep their token order and duplicates are kept, so a function called
                    // twice appears twice.
                    udfNames = unaryTokenList.Select(x => x.UnaryExpressionOperatorEntityOperator.Name).ToList();
                    contains = true;
                }
            }
            else if (instructionTokenResult is UnaryInstructionTokenResult)
            {
                var unaryTokenList = (instructionTokenResult as UnaryInstructionTokenResult).UnaryTokens.OfType<UnaryExpressionToken>()
                    .Where(t => t.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue ||
                                t.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue); ;
                if (unaryTokenList.Any())
                {
                    udfNames = unaryTokenList.Select(x => x.UnaryExpressionOperatorEntityOperator.Name).ToList();
                    contains = true;
                }
            }
            else if (instructionTokenResult is ComparisonInstructionTokenResult)
            {
                // A comparison has two sides, and both are searched. Names from the left side come
                // before names from the right in udfNames.
                var unaryTokenLeftList = (instructionTokenResult as ComparisonInstructionTokenResult).LeftTokens.OfType<UnaryExpressionToken>()
                    .Where(t => t.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue ||
                                t.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue);
                var unaryTokeRightList = (instructionTokenResult as ComparisonInstructionTokenResult).RightTokens.OfType<UnaryExpressionToken>()
                    .Where(t => t.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue ||
                                t.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue);
                if (unaryTokenLeftList.Any() || unaryTokeRightList.Any())
                {
                    if (unaryTokenLeftList.Any())
                    {
                       udfNames.AddRange(unaryTokenLeftList.Select(x=>x.UnaryExpressionOperatorEntityOperator.Name));
                    }
                    if (unaryTokeRightList.Any())
                    {
                        udfNames.AddRange(unaryTokeRightList.Select(x => x.UnaryExpressionOperatorEntityOperator.Name));
                    }
                    contains = true;
                }
            }
            else
            {
                // Any other result type, and also null (because every "is" test fails for null),
                // reaches this throw.
                throw new InvalidOperationException();
            }

            return contains;
        }

        /// <summary>
        /// This extension form calls the overload above and discards the collected names, so it
        /// throws in the same cases.
        /// </summary>
        public static bool ContainsUdfCall(this InstructionTokenResult instructionTokenResult)
        {
            List<string> udfNames;
            return ContainsUdfCall(instructionTokenResult, out udfNames);
        }
        #endregion

        /// <summary>
        /// True when the numbers of left and right bracket tokens differ. Only the totals are
        /// compared, not the order in which the brackets appear.
        /// </summary>
        private static bool BracketIssue(Tokenizer tokenizer)
        {
            return tokenizer.Tokens.OfType<LeftBracketToken>().Count() != tokenizer.Tokens.OfType<RightBracketToken>().Count();
        }
        /// <summary>
        /// Returns the first binary expression, binary instruction or unary expression token that
        /// is flagged HasBracket but is not directly followed by a left bracket. Returns null when
        /// there is none. The loop stops one short of the end because each check reads the next
        /// token, so the last token is never tested.
        /// </summary>
        private static IToken FunctionBracketIssue(Tokenizer tokenizer)
        {
            for (var index = 0; index < tokenizer.Tokens.Count - 1; index++)
            {
                var nextToken = tokenizer.Tokens[index + 1];
                var token = tokenizer.Tokens[index];
                var expr = token as BinaryExpressionToken;
                if (expr != null && expr.HasBracket && nextToken.TokenType != TokenType.LeftBracket)
                {
                    return token;
                }
                var binaryInstructionToken = token as BinaryInstructionToken;
                if (binaryInstructionToken != null && binaryInstructionToken.HasBracket && nextToken.TokenType != TokenType.LeftBracket)
                {
                    return token;
                }
                var unarytoken = token as UnaryExpressionToken;
                if (unarytoken != null && unarytoken.HasBracket && nextToken.TokenType != TokenType.LeftBracket)
                {
                    return token;
                }
            }
            return null;
        }

        /// <summary>
        /// For example, the tokens ( a , f ( b , c ) ) with removeParenthesis set give two
        /// tokenizers, [a] and [f ( b , c )]. The comma inside f's brackets is skipped because the
        /// stack is not empty there. The caller's tokenizer is changed: its outer tokens are
        /// removed and its cursor ends up at the end.
        /// </summary>
        public static List<Tokenizer> SplitBinaryArguments(Tokenizer tokenizer, bool removeParenthesis)
        {
            var arguments = new List<Tokenizer>();

            if (removeParenthesis)
            {
                // The first and last tokens are removed without checking that they are brackets,
                // so this branch needs at least two tokens.
                tokenizer.Tokens.RemoveAt(0);
                tokenizer.Tokens.RemoveAt(tokenizer.Tokens.Count - 1);
            }

            // When the tokenizer is already at its end, an empty list is returned rather than a
            // list holding one empty argument.
            if (!tokenizer.EndOfList)
            {
                var brackets = new Stack<IToken>();
                // lastStartPosition is measured from index 0, so the cursor is expected to start
                // at the beginning of the list.
                int lastStartPosition = 0;
                while (!tokenizer.EndOfList)
                {
                    var currentToken = tokenizer.CurrentToken;
                    switch (currentToken.TokenType)
                    {
                        case TokenType.LeftBracket:
                            brackets.Push(currentToken);
                            break;
                        case TokenType.RightBracket:
                            // An unmatched right bracket is ignored rather than making the depth
                            // negative.
                            if (brackets.Any())
                            {
                                brackets.Pop();
                            }
                            break;
                        case TokenType.Comma:
                            if (!brackets.Any())
                            {
                                // The range stops before the comma, so the comma belongs to
                                // neither argument. Two commas in a row produce an empty
                                // Tokenizer.
                                arguments.Add(new Tokenizer(tokenizer.Tokens.GetRange(lastStartPosition, tokenizer.CurrentPosition - lastStartPosition)));
                                lastStartPosition = tokenizer.CurrentPosition + 1;
                            }
                            break;
                        // Operators and operands do not affect where the list is split.
                        case TokenType.UnaryOperator:
                            break;
                        case TokenType.BinaryExpressionOperator:
                            break;
                        case TokenType.BinaryInstructionOperator:
                            break;
                        case TokenType.Operand:
                            break;
                    }
                    tokenizer.MoveForward(1);
                }
                // Adds the tokens after the last top-level comma. A trailing comma therefore adds
                // an empty final argument.
                arguments.Add(new Tokenizer(tokenizer.Tokens.GetRange(lastStartPosition, tokenizer.CurrentPosition - lastStartPosition)));
            }

            return arguments;
        }

        private static bool ContainsBinaryOperatorToken(IEnumerable<IToken> tokens)
        {
            // Matches only the ":=" operator among instruction operators that take a left and a
            // right operand.
            return tokens.OfType<BinaryInstructionToken>().Any(t => t.BinaryInstructionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.OperatorWithLeftAndRightOperand &&
                                                                     t.BinaryInstructionOperatorEntityOperator.Name == ":=");
        }

        private static bool ContainsUnaryOperatorToken(IEnumerable<IToken> tokens)
        {
            // Any unary expression token is enough. Without one, a binary expression token of
            // FunctionWithParenthesis type also counts.
            if (!tokens.OfType<UnaryExpressionToken>().Any())
            {
                return tokens.OfType<BinaryExpressionToken>().Any(t => t.BinaryExpressionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.FunctionWithParenthesis);
            }
            return true;
        }

        private static bool ContainsComparisonOperatorToken(IEnumerable<IToken> tokens)
        {
            // Matches the opposite set to ContainsBinaryOperatorToken: any left-and-right-operand
            // instruction operator except ":=".
            return tokens.OfType<BinaryInstructionToken>().Any(t => t.BinaryInstructionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.OperatorWithLeftAndRightOperand &&
                                                                     t.BinaryInstructionOperatorEntityOperator.Name != ":=");
        }

        private static bool OperandMaxReached(IEnumerable<IToken> tokens)
        {
            // Five operand tokens still return false; six return true.
            return tokens.Count(t => t.TokenType == TokenType.Operand) > 5;
        }

        public static NodeParseResult ParseExpression(Tokenizer tokenizer, bool allowTemporaryVariable)
        {
            var nodeParseResult = new NodeParseResult();
            var brackets = new Stack<IToken>();
            int index = -1;

            // Strip redundant enclosing parentheses, e.g. (( ))
            if (tokenizer.Tokens.Count > 1)
            {
                // Set once the outer brackets no longer wrap the whole list. That ends the loop,
                // so ((a)) is stripped twice down to a.
                bool flag = false;
                while (!flag && tokenizer.Tokens.Any())
                {
                    var firstToken = tokenizer.Tokens.First() as LeftBracketToken;
                    var lastToken = tokenizer.Tokens.Last() as RightBracketToken;
                    if (firstToken != null && lastToken != null)
                    {
                        // Balances only the inner tokens. For ( a ) + ( b ), the ) finds an empty
                        // stack and is ignored, and the second ( stays pushed. The outer pair is
                        // therefore kept, because it does not enclose everything.
                        for (var i = 1; i < tokenizer.Count - 1; i++)
                        {
                            var currentToken = tokenizer.Tokens[i];
                            if (currentToken.TokenType == TokenType.LeftBracket)
                            {
                                brackets.Push(currentToken);
                            }
                            else if (currentToken.TokenType == TokenType.RightBracket)
                            {
                                if (brackets.Any())
                                {
                                    brackets.Pop();
                                }
                            }
                        }

                        // The stack is only empty at this point when nothing was left pushed, so
                        // it needs no clearing before the next pass.
                        if (!brackets.Any())
                        {
                            tokenizer.Tokens.RemoveAt(0);
                            // Removing index 0 first shifts the list, so Count - 1 here is the
                            // original closing bracket. An input of () becomes empty and fails
                            // further below.
                            tokenizer.Tokens.RemoveAt(tokenizer.Count - 1);
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        flag = true;
                    }
                }
            }
            // A stop leaves tokens on the stack, which would otherwise make the operator scan
            // treat top-level tokens as nested.
            brackets.Clear();
            while (!tokenizer.EndOfList)
            {
                var token = tokenizer.CurrentToken;
                switch (token.TokenType)
                {
                    case TokenType.LeftBracket:
                        brackets.Push(token);
                        break;
                    case TokenType.RightBracket:
                        if (brackets.Any())
                        {
                            brackets.Pop();
                        }
                        break;
                    case TokenType.BinaryExpressionOperator:
                        // Only operators outside all brackets can become the split point.
                        if (brackets.Count == 0)
                        {
                            var binaryToken = token as BinaryExpressionToken;
                            if (binaryToken != null && PriorityDictionary.Any(d => d.Value.Contains(binaryToken.BinaryExpressionOperatorEntityOperator.BinaryExpressionOperator)))
                            {
                                // Each match overwrites index, so the rightmost qualifying
                                // operator wins, whichever PriorityDictionary entry lists it. a +
                                // b + c splits at the second +, which puts a + b in the left
                                // subtree.
                                index = tokenizer.CurrentPosition;
                            }
                        }
                        break;
                    case TokenType.BinaryInstructionOperator:
                        break;
                    case TokenType.Operand:
                        break;
                }
                tokenizer.MoveForward(1);
            }
            if (index != -1)
            {
                // The operator token at index goes into neither half. Each half gets its own
                // Tokenizer, so recursion does not move this cursor.
                var left = ParseExpression(new Tokenizer(tokenizer.Tokens.GetRange(0, index)), allowTemporaryVariable);
                var right = ParseExpression(new Tokenizer(tokenizer.Tokens.GetRange(index + 1, tokenizer.Count - index - 1)), allowTemporaryVariable);
                nodeParseResult.Success = left.Success && right.Success;
                if (nodeParseResult.Success)
                {
                    nodeParseResult.Node = new BinaryExpressionNode(tokenizer.Tokens[index] as BinaryExpressionToken)
                    {
                        LeftNode = left.Node,
                        RightNode = right.Node
                    };
                }
                else
                {
                    // When both sides fail, the left result is returned, so its error is the one
                    // reported.
                    if (!left.Success)
                    {
                        return left;
                    }
                    if (!right.Success)
                    {
                        return right;
                    }
                }
            }
            else
            {
                // Reached only when no top-level operator qualified. The first token then decides
                // which parser handles the whole list.
                var firstToken = tokenizer.Tokens.FirstOrDefault();
                if (firstToken == null)
                {
                    // An empty list, for example what remains of (), fails but still carries an
                    // empty OperandNode instead of no node.
                    return new NodeParseResult
                    {
                        Success = false,
                        Node = new OperandNode()
                    };
                }
                if (firstToken.TokenType == TokenType.Operand)
                {
                    // A new Tokenizer is needed because the scan above left this one's cursor at
                    // the end of the list.
                    var result = ParseOperand(new Tokenizer(tokenizer.Tokens), allowTemporaryVariable);
                    nodeParseResult.Success = result.Success;
                    if (nodeParseResult.Success)
                    {
                        nodeParseResult.Node = result.Node;
                    }
                    else
                    {
                        return result;
                    }
                }
                else if (firstToken.TokenType == TokenType.UnaryOperator)
                {
                    var result = ParseUnaryOperator(new Tokenizer(tokenizer.Tokens), allowTemporaryVariable);
                    nodeParseResult.Success = result.Success;
                    if (nodeParseResult.Success)
                    {
                        nodeParseResult.Node = result.Node;
                    }
                    else
                    {
                        return result;
                    }
                }
                else if (firstToken.TokenType == TokenType.BinaryExpressionOperator)
                {
                    // A leading binary operator that PriorityDictionary lists would have set
                    // index. A first token that lands here is therefore normally one that
                    // PriorityDictionary does not list.
                    var result = ParseBinaryOperator(new Tokenizer(tokenizer.Tokens), allowTemporaryVariable);
                    nodeParseResult.Success = result.Success;
                    if (nodeParseResult.Success)
                    {
                        nodeParseResult.Node = result.Node;
                    }
                    else
                    {
                        return result;
                    }
                }
            }
            // Other first-token types, such as a bracket left after a stop or an instruction
            // operator, return Success and Node unchanged from the new NodeParseResult.
            return nodeParseResult;
        }
    }
}
