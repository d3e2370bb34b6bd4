/*
 * Rewrites parsed instruction tokens so that operands addressing an indexed function block become
 * READ_FB calls, and an assignment into one becomes a WRITE_FB call; it also copies validation
 * results onto parse nodes. CheckForAndTransformIndexedFbs dispatches on the runtime type of the
 * instruction result. Right-hand tokens are rewritten in place before any WRITE_FB call copies
 * them, so reads end up nested inside the write. Both rewrites look up the block name in the
 * SoMachineBasicContext PLC object registry and build the start operand with
 * IndexedFbStartAddressFormat. ExtractLeftExpression separately copies the trailing operand or
 * bracketed group off a tokenizer.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

    public static partial class MultiOperandHelper
    {
        #region Methods

        /// <summary>
        /// Copies the last operand, or the last bracketed group together with its function
        /// operator, for use as a left operand. Tokens are copied, not removed, and only the cursor
        /// moves. Example: for X + ABS ( Y ) the result is ABS ( Y ).
        /// </summary>
        public static TokenParseResult ExtractLeftExpression(Tokenizer tokenizer)
        {
            TokenParseResult result = new TokenParseResult
                {
                    Success = false
                };

            // An empty tokenizer gives an unsuccessful result with no tokens.
            if (tokenizer.Count == 0)
            {
                return result;
            }

            tokenizer.MoveLast();

            // Holds the right brackets seen while scanning backwards; the stack becomes empty
            // again when the matching left bracket is reached.
            Stack<IToken> isStackingIntensive = new Stack<IToken>();
            var leftTokens = new List<IToken>
                {
                    tokenizer.Tokens[tokenizer.CurrentPosition]
                };

            switch (leftTokens.First().TokenType)
            {
                case TokenType.LeftBracket:
                case TokenType.UnaryOperator:
                case TokenType.BinaryExpressionOperator:
                    // We do not support extracting an expression whose last token is an isolated LeftBracket or a UnaryOperator or a BinaryExpressionOperator
                    return result;

                case TokenType.RightBracket:
                    // Trace for X + ABS ( Y ) at positions 0..5: i=5 pushes, i=3 pops, and the
                    // stack is empty. Token 2 is unary, so GetRange(2, 3) inserts ABS ( Y ahead of
                    // the closing bracket already in the list.
                    for (int i = tokenizer.CurrentPosition; i >= 0; i--)
                    {
                        if (tokenizer.Tokens[i].TokenType == TokenType.LeftBracket)
                        {
                            if (isStackingIntensive.Any())
                            {
                                isStackingIntensive.Pop();
                            }
                        }
                        else if (tokenizer.Tokens[i].TokenType == TokenType.RightBracket)
                        {
                            isStackingIntensive.Push(tokenizer.Tokens[i]);
                        }

                        if (isStackingIntensive.Count == 0)
                        {
                            // A unary operator, or a binary operator flagged HasBracket, just
                            // before the left bracket names the call that owns this group, so it
                            // is kept with the group.
                            if (i - 1 >= 0 && ((tokenizer.Tokens[i - 1].TokenType == TokenType.BinaryExpressionOperator
                                && ((BinaryExpressionToken)tokenizer.Tokens[i - 1]).HasBracket)
                                || tokenizer.Tokens[i - 1].TokenType == TokenType.UnaryOperator))
                            {
                                leftTokens.InsertRange(0, tokenizer.Tokens.GetRange(i - 1, tokenizer.CurrentPosition - i + 1));
                                break;
                            }

                            // Copies from the matching left bracket up to, but not including, the
                            // last token, which is already in the list.
                            leftTokens.InsertRange(0, tokenizer.Tokens.GetRange(i, tokenizer.CurrentPosition - i));
                            break;
                        }
                    }
                    break;
            }

            // Any other last token, such as a plain operand, is returned on its own.
            result.Success = true;
            result.Tokens.AddRange(leftTokens);
            return result;
        }

        /// <summary>
        /// The binary branch can replace the result with a new UnaryInstructionTokenResult. The
        /// later type checks run against that replacement, so a WRITE_FB result also has its tokens
        /// scanned by the unary branch.
        /// </summary>
        public static InstructionTokenResult CheckForAndTransformIndexedFbs(InstructionTokenResult instructionTokenResult)
        {
            var binaryInstructionTokenResult = instructionTokenResult as BinaryInstructionTokenResult;
            if (binaryInstructionTokenResult != null)
            {
                instructionTokenResult = CheckForAndTransformIndexedFbs(binaryInstructionTokenResult);
            }

            var comparisonResult = instructionTokenResult as ComparisonInstructionTokenResult;
            if (comparisonResult != null)
            {
                CheckForAndTransformIndexedFbs(comparisonResult);
            }

            var unaryInstructionTokenResult = instructionTokenResult as UnaryInstructionTokenResult;
            if (unaryInstructionTokenResult != null)
            {
                CheckForAndTransformIndexedFunctionBlocksToReadFb(unaryInstructionTokenResult.UnaryTokens);
            }

            return instructionTokenResult;
        }

        #endregion Methods

        #region Privates

        private static InstructionTokenResult CheckForAndTransformIndexedFbs(BinaryInstructionTokenResult binaryInstructionTokenResult)
        {
            // Only an assignment can become a WRITE_FB; other binary operators keep their left
            // operand as it is.
            bool isWriteFb = binaryInstructionTokenResult.OperationToken.Expression == ":=";

            // Runs before the WRITE_FB rewrite so that the right tokens it copies already contain
            // any READ_FB calls.
            CheckForAndTransformIndexedFunctionBlocksToReadFb(binaryInstructionTokenResult.RightTokens);

            if (isWriteFb && binaryInstructionTokenResult.LeftToken.SimpleOperand.OperandType == SimpleOperandType.IndexedFunctionBlock)
            {
                return ToWriteFbUnaryExpressionToken(binaryInstructionTokenResult);
            }

            return binaryInstructionTokenResult;
        }

        private static void CheckForAndTransformIndexedFbs(ComparisonInstructionTokenResult comparisonInstructionTokenResult)
        {
            CheckForAndTransformIndexedFunctionBlocksToReadFb(comparisonInstructionTokenResult.RightTokens);
            CheckForAndTransformIndexedFunctionBlocksToReadFb(comparisonInstructionTokenResult.LeftTokens);
        }

        private static InstructionTokenResult ToWriteFbUnaryExpressionToken(BinaryInstructionTokenResult binaryInstructionTokenResult)
        {
            var leftToken = binaryInstructionTokenResult.LeftToken;
            // Example: "FB1.Q" gives the name "FB1" and the extension "Q". Any parts after the
            // second are ignored.
            var splittedFbName = leftToken.Expression.Split('.');
            // Without a dot, the original result is returned with Success false and a
            // SyntaxElementError naming the expression.
            if (splittedFbName.Length < 2)
            {
                binaryInstructionTokenResult.Success = false;
                binaryInstructionTokenResult.Errors.Add(new RuleResult { State = LadderValidationStates.SyntaxElementError, Elements = new[] { leftToken.Expression } });

                return binaryInstructionTokenResult;
            }

            var fbName = splittedFbName[0];
            var extension = splittedFbName[1];

            var fb = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(fbName, false, true) as TemplateFunctionBlock;
            var unaryFbToken = new UnaryInstructionTokenResult();
            unaryFbToken.UnaryTokens.Add(new UnaryExpressionToken(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.WriteFb, "WRITE_FB", BaseOperatorType.FunctionWithParenthesis, 3)));
            unaryFbToken.UnaryTokens.Add(new LeftBracketToken());
            var fBstart = string.Format(IndexedFbStartAddressFormat, fb.RootAddress, extension);
            unaryFbToken.UnaryTokens.Add(new OperandToken(fBstart));
            unaryFbToken.UnaryTokens.Add(new CommaToken());
            var fbIndex = ((BasePlcObject)fb.IndexedUserFunctionObject).Address;
            unaryFbToken.UnaryTokens.Add(new OperandToken(fbIndex));
            unaryFbToken.UnaryTokens.Add(new CommaToken());
            // The finished sequence is WRITE_FB ( start , index , right tokens ), with the right
            // tokens taken from the original assignment.
            unaryFbToken.UnaryTokens.AddRange(binaryInstructionTokenResult.RightTokens);
            unaryFbToken.UnaryTokens.Add(new RightBracketToken());

            return unaryFbToken;
        }

        private static void CheckForAndTransformIndexedFunctionBlocksToReadFb(List<IToken> tokens)
        {
            // Count is read again on each pass, so the loop covers growth from replacements. After
            // a replacement, the loop continues into the inserted tokens. Their start and index
            // operands are checked in turn and stay as they are unless they are indexed blocks
            // themselves.
            for (int i = 0; i < tokens.Count(); i++)
            {
                var operandToken = tokens[i] as OperandToken;
                if (operandToken != null)
                {
                    var fbToken = CheckForAndTransformIndexedFbToReadFb(operandToken);
                    tokens.RemoveAt(i);
                    tokens.InsertRange(i, fbToken);
                }
            }
        }

        /// <summary>
        /// Returns the token unchanged in a one-element list when it does not qualify, so the
        /// caller can always remove it and insert the result.
        /// </summary>
        private static IEnumerable<IToken> CheckForAndTransformIndexedFbToReadFb(OperandToken token)
        {
            if (token.SimpleOperand.OperandType != SimpleOperandType.IndexedFunctionBlock)
            {
                return new List<IToken>
                    {
                        token
                    };
            }

            var splittedFbName = token.Expression.Split('.');
            // Exactly two dot-separated parts are required here. The write path only needs at
            // least two and reports an error when there are fewer, while this path silently keeps
            // the operand.
            if (splittedFbName.Count() != 2)
            {
                return new List<IToken>
                    {
                        token
                    };
            }

            var fbName = splittedFbName[0];
            var extension = splittedFbName[1];

            var fb = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(fbName, false, true) as TemplateFunctionBlock;
            var readFbTokens = ToReadFb(fb, extension);
            return readFbTokens;
        }

        /// <summary>
        /// Builds six tokens, READ_FB ( start , index ). The start operand combines the block's
        /// root address with the extension, and the index is the address of the block's indexed
        /// user function object.
        /// </summary>
        private static IEnumerable<IToken> ToReadFb(TemplateFunctionBlock templateFunctionBlock, string extension)
        {
            var fbToken = new List<IToken>();
            var fBstart = string.Format(IndexedFbStartAddressFormat, templateFunctionBlock.RootAddress, extension);
            var fbIndex = ((BasePlcObject)templateFunctionBlock.IndexedUserFunctionObject).Address;

            fbToken.Add(new UnaryExpressionToken(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.ReadFb, "READ_FB", BaseOperatorType.FunctionWithParenthesis, 2)));
            fbToken.Add(new LeftBracketToken());
            fbToken.Add(new OperandToken(fBstart));
            fbToken.Add(new CommaToken());
            fbToken.Add(new OperandToken(fbIndex));
            fbToken.Add(new RightBracketToken());

            return fbToken;
        }

        /// <summary>
        /// Dispatches on the node's runtime type. A node matching none of the three types gets no
        /// result.
        /// </summary>
        public static void BuildRuleResult(RuleResult baseResult, NodeWithTemporaryVariable node)
        {
            var binaryExpressionNode = node as BinaryExpressionNode;
            if (binaryExpressionNode != null)
            {
                BuildRuleResult(baseResult, binaryExpressionNode);
            }

            var binaryInstructionNode = node as BinaryInstructionNode;
            if (binaryInstructionNode != null)
            {
                BuildRuleResult(baseResult, binaryInstructionNode);
            }

            var unaryNode = node as UnaryNode;
            if (unaryNode != null)
            {
                BuildRuleResult(baseResult, unaryNode);
            }
        }

        /// <summary>
        /// True when the node text already begins with a READ_FB or WRITE_FB call, as produced by
        /// the rewrites above.
        /// </summary>
        private static bool StartsWithRestrictedInstruction(this string node)
        {
            return node.StartsWith("READ_FB") || node.StartsWith("WRITE_FB");
        }

        /// <summary>
        /// Copies the state of baseResult and chooses the element texts for the report, either the
        /// node text or the matching entry of baseResult.Elements.
        /// </summary>
        private static void BuildRuleResult(RuleResult baseResult, BinaryExpressionNode binaryExpressionNode)
        {
            var ruleResult = new RuleResult
            {
                State = baseResult.State
            };

            switch (baseResult.State)
            {
                // Here the left node text is kept only when it is a READ_FB or WRITE_FB call;
                // otherwise the first base element is used. Elements must have at least one entry.
                case LadderValidationStates.InvalidTypeOp2RightOperand:
                    var leftNode = binaryExpressionNode.LeftNode.ToString();
                    if (!StartsWithRestrictedInstruction(leftNode))
                    {
                        leftNode = baseResult.Elements[0];
                    }

                    ruleResult.Elements = new[] { leftNode };
                    break;

                case LadderValidationStates.InvalidTypeOp3RightOperand:
                    var rightNode = binaryExpressionNode.RightNode.ToString();
                    if (!StartsWithRestrictedInstruction(rightNode))
                    {
                        rightNode = baseResult.Elements[0];
                    }

                    ruleResult.Elements = new[] { rightNode };
                    break;

                // Each side keeps its node text unless that text is a READ_FB or WRITE_FB call. In
                // that case it takes the base element at the same position, so Elements needs two
                // entries.
                case LadderValidationStates.IncompatibleLeftRightOperands:
                case LadderValidationStates.IncompatibleRightRightOperands:
                    string left = binaryExpressionNode.LeftNode.ToString();
                    if (StartsWithRestrictedInstruction(left))
                    {
                        left = baseResult.Elements[0];
                    }

                    string right = binaryExpressionNode.RightNode.ToString();
                    if (StartsWithRestrictedInstruction(right))
                    {
                        right = baseResult.Elements[1];
                    }

                    ruleResult.Elements = new[] { left, right };
                    break;

                default:
                    // The base element array itself is reused, not copied.
                    ruleResult.Elements = baseResult.Elements;
                    break;
            }

            // At most one result whose state IsInvalidOperands accepts is kept per node. Results
            // in any other state are always added.
            if (!IsInvalidOperands(baseResult.State) || !binaryExpressionNode.RuleResults.Any(rr => IsInvalidOperands(rr.State)))
                binaryExpressionNode.RuleResults.Add(ruleResult);
        }

        /// <summary>
        /// Same as the expression-node version, except for the two single-operand cases, which test
        /// the restricted prefix the other way round.
        /// </summary>
        private static void BuildRuleResult(RuleResult baseResult, BinaryInstructionNode binaryInstructionNode)
        {
            var ruleResult = new RuleResult
            {
                State = baseResult.State
            };

            switch (baseResult.State)
            {
                // Here the left node text is replaced by the first base element when it starts
                // with READ_FB or WRITE_FB.
                case LadderValidationStates.InvalidTypeOp2RightOperand:
                    var leftNode = binaryInstructionNode.LeftNode.ToString();
                    if (StartsWithRestrictedInstruction(leftNode))
                    {
                        leftNode = baseResult.Elements[0];
                    }

                    ruleResult.Elements = new[] { leftNode };
                    break;

                case LadderValidationStates.InvalidTypeOp3RightOperand:
                    var rightNode = binaryInstructionNode.RightNode.ToString();
                    if (StartsWithRestrictedInstruction(rightNode))
                    {
                        rightNode = baseResult.Elements[0];
                    }

                    ruleResult.Elements = new[] { rightNode };
                    break;

                case LadderValidationStates.IncompatibleLeftRightOperands:
                case LadderValidationStates.IncompatibleRightRightOperands:
                    string left = binaryInstructionNode.LeftNode.ToString();
                    if (StartsWithRestrictedInstruction(left))
                    {
                        left = baseResult.Elements[0];
                    }

                    string right = binaryInstructionNode.RightNode.ToString();
                    if (StartsWithRestrictedInstruction(right))
                    {
                        right = baseResult.Elements[1];
                    }

                    ruleResult.Elements = new[] { left, right };
                    break;

                default:
                    ruleResult.Elements = baseResult.Elements;
                    break;
            }

            if (!IsInvalidOperands(baseResult.State) || !binaryInstructionNode.RuleResults.Any(rr => IsInvalidOperands(rr.State)))
                binaryInstructionNode.RuleResults.Add(ruleResult);
        }

        /// <summary>
        /// Every state takes the default branch, so the base elements are copied over as they are.
        /// </summary>
        private static void BuildRuleResult(RuleResult baseResult, UnaryNode unaryNode)
        {
            var ruleResult = new RuleResult
            {
                State = baseResult.State
            };

            switch (baseResult.State)
            {
                default:
                    ruleResult.Elements = baseResult.Elements;
                    break;
            }

            // Unlike the binary versions, this adds the result without checking for an earlier
            // invalid-operands result.
            unaryNode.RuleResults.Add(ruleResult);
        }

        #endregion Privates
    }
}
