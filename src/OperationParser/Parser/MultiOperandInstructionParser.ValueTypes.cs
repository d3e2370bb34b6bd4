/*
 * Checks and expands multi-operand instructions for the parser in two ways.
 * BuildStringDecomposition turns a quoted string assignment into a series of word assignments, two
 * characters per %MW word, with filler and terminator words. DetermineInternalValueType walks an
 * expression tree depth-first and stops at the first failing node. For each node that carries a
 * temporary variable, it first narrows that node's list of possible operand types with
 * TryToAssignOperandType, then rejects any node still holding more than one type. Last, it builds
 * a sample expression string from placeholder values and checks it through MultiOperandHelper.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    /// <summary>
    ///     Class for instruction parsing with multiple operands.
    /// </summary>
    public partial class MultiOperandInstructionParser : InstructionParser, IMultiOperandInstructionParser
    {
        #region Private methods

        /// <summary>
        /// Splits the right operand's text into consecutive %MW assignments starting at rangeStart,
        /// with length as the number of words in the target range. It returns a successful result
        /// holding both the plain instructions and the display instructions.
        /// </summary>
        private InstructionsParseResult BuildStringDecomposition(BinaryInstruction binaryInstruction, int rangeStart, int length)
        {
            var result = new InstructionsParseResult { Success = true };

            var rawInstructionsList = new List<string>();

            // The operand text still has its surrounding quotes, so the first and last double
            // quote are replaced with empty strings before the characters are read.
            string variable = binaryInstruction.RightOperand.Variable.ToString();
            variable = Utils.ReplaceFirstOccurrence(variable, "\"", string.Empty);
            variable = Utils.ReplaceLastOccurrence(variable, "\"", string.Empty);

            // This character fills the missing half of the last word when the text has an odd
            // length, and fills every terminator word added after the text.
            char emptyChar = _instructionValidatorManager.StringEndChar;

            var variableChars = variable.ToCharArray();

            // Each pass handles characters i and i+1 and writes one word at address rangeStart +
            // i/2. For "ABC" with rangeStart 10, passes i=0 and i=2 give %MW10 and %MW11, and the
            // second word gets emptyChar as its missing half.
            for (var i = 0; i < variableChars.Length; i += 2)
            {
                char char1 = emptyChar;
                char char2 = emptyChar;

                if (i < variableChars.Length)
                {
                    char1 = variableChars[i];
                }

                if (i + 1 < variableChars.Length)
                {
                    char2 = variableChars[i + 1];
                }

                // The second character is written before the first inside each word. So "AB" at
                // rangeStart 10 becomes %MW10 := "BA".
                rawInstructionsList.Add(string.Format("%MW{0} := \"{1}{2}\"", rangeStart + i / 2, char2, char1));
            }

            // For even-length text, no word holds a terminator yet. One filler word goes right
            // after the text when the range has room, and the last word of the range is always
            // written as empty. For "AB" with length 4 this adds %MW11 and %MW13. With length 2 it
            // adds only %MW11. Empty text with length 1 yields a single empty %MW{rangeStart}.
            if (variableChars.Length % 2 == 0)
            {
                if (length > rawInstructionsList.Count + 1)
                {
                    rawInstructionsList.Add(string.Format("%MW{0} := \"{1}{2}\"", rangeStart + rawInstructionsList.Count, emptyChar, emptyChar));
                }
                rawInstructionsList.Add(string.Format("%MW{0} := \"{1}{2}\"", (rangeStart + length - 1), emptyChar, emptyChar));
            }
            else if (length > rawInstructionsList.Count)
            {
                // For odd-length text, the last text word already ends in emptyChar, so only the
                // range's final word is added, and only when the range extends past the text. For
                // "ABC" with rangeStart 10 and length 4 this adds %MW13.
                rawInstructionsList.Add(string.Format("%MW{0} := \"{1}{2}\"", rangeStart + length - 1, emptyChar, emptyChar));
            }

            var instructionsList = new List<string>();

            // RawInstructions keeps the unwrapped form. Instructions gets each line wrapped as "[
            // ... ]" when _addBrackets is set, and otherwise gets the same text.
            foreach (string rawInstruction in rawInstructionsList)
            {
                if (_addBrackets)
                {
                    instructionsList.Add(string.Format("[ {0} ]", rawInstruction));
                }
                else
                {
                    instructionsList.Add(rawInstruction);
                }
            }

            // Type is the parser's own instruction type, copied onto the result so callers can
            // tell which parser produced it.
            result.Type = Type;
            result.RawInstructions.AddRange(rawInstructionsList);
            result.Instructions.AddRange(instructionsList);

            return result;
        }

        /// <summary>
        /// Entry point for a whole tree. The root is treated as the last node, so it goes through
        /// ValidateLastExpression and is exempt from the empty operand type check at the end.
        /// </summary>
        private NodeParseResult DetermineInternalValueType(Node node)
        {
            return DetermineInternalValueType(node, true);
        }

        /// <summary>
        /// Recursive check that returns the first failing node, with Success false, or the given
        /// node with Success true. Child calls always pass isLastNode false. It changes the tree as
        /// it goes: it may narrow OperandTypes and append RuleResults on child nodes.
        /// </summary>
        private static NodeParseResult DetermineInternalValueType(Node node, bool isLastNode)
        {
            // Only nodes with a temporary variable are checked in depth. Any other node must be a
            // plain operand node.
            var nodeWithTemporaryVariable = node as NodeWithTemporaryVariable;

            if (nodeWithTemporaryVariable != null)
            {
                var expression = node as BinaryExpressionNode;
                if (expression != null)
                {
                    // Both children are resolved before the parent, so their operand types are
                    // already narrowed by the time this expression's ambiguity is judged. The left
                    // child is checked first and its failure wins.
                    var leftNodeParsingResult = DetermineInternalValueType(expression.LeftNode, false);
                    if (!leftNodeParsingResult.Success)
                    {
                        return leftNodeParsingResult;
                    }
                    var rightNodeParsingResult = DetermineInternalValueType(expression.RightNode, false);
                    if (!rightNodeParsingResult.Success)
                    {
                        return rightNodeParsingResult;
                    }

                    var leftNode = expression.LeftNode as NodeWithTemporaryVariable;
                    var rightNode = expression.RightNode as NodeWithTemporaryVariable;

                    // A child that still lists several operand types cannot be given one
                    // placeholder value, so narrowing is tried before the error is raised.
                    if ((leftNode != null && leftNode.OperandTypes.Count > 1)
                        || (rightNode != null && rightNode.OperandTypes.Count > 1))
                    {
                        // Narrowing may clear a child's list down to a single type, so the counts
                        // are checked again below instead of reusing the condition above.
                        TryToAssignOperandType(expression);

                        // Only the first ambiguous child, left before right, gets the
                        // too-many-results message. The method then returns at once, so an
                        // ambiguous right child is not flagged when the left one also fails.
                        if (leftNode != null && leftNode.OperandTypes.Count > 1)
                        {
                            leftNode.RuleResults.Add(new RuleResult
                            {
                                State = LadderValidationStates.MultiOperandCustomMessage,
                                Elements = new[]
								{
									LocalizationResources.MultiOperandTooMuchResult
								}
                            });

                            return new NodeParseResult
                            {
                                Success = false,
                                Node = leftNode
                            };
                        }

                        if (rightNode != null && rightNode.OperandTypes.Count > 1)
                        {
                            rightNode.RuleResults.Add(new RuleResult
                            {
                                State = LadderValidationStates.MultiOperandCustomMessage,
                                Elements = new[]
								{
									LocalizationResources.MultiOperandTooMuchResult
								}
                            });

                            return new NodeParseResult
                            {
                                Success = false,
                                Node = rightNode
                            };
                        }
                    }

                    // Each child is replaced by a placeholder value from MultiOperandHelper, so
                    // the check looks at the shape of the expression and its types, not at real
                    // operands.
                    string leftFormattedValue = MultiOperandHelper.GetRandomVariable(expression.LeftNode);
                    string rightFormattedValue = MultiOperandHelper.GetRandomVariable(expression.RightNode);

                    // The token's format string takes the token as {0}, the left value as {1} and
                    // the right value as {2}.
                    string expressionString = string.Format(expression.Token.Format(), expression.Token, leftFormattedValue, rightFormattedValue);

                    // The outermost node is checked by ValidateLastExpression and every inner node
                    // by ValidateExpression, so the two sets of rules can differ for the final
                    // result.
                    if (isLastNode)
                    {
                        if (!MultiOperandHelper.ValidateLastExpression(expression, expressionString))
                        {
                            return new NodeParseResult
                            {
                                Success = false,
                                Node = expression
                            };
                        }
                    }
                    else
                    {
                        if (!MultiOperandHelper.ValidateExpression(expression, expressionString))
                        {
                            return new NodeParseResult
                            {
                                Success = false,
                                Node = expression
                            };
                        }
                    }
                }
                else
                {
                    var binaryInstructionNode = node as BinaryInstructionNode;

                    if (binaryInstructionNode != null)
                    {
                        // Same order as the expression branch: the children are resolved first,
                        // the left one before the right one, and the first failure is returned
                        // unchanged.
                        var leftNodeParsingResult = DetermineInternalValueType(binaryInstructionNode.LeftNode, false);
                        if (!leftNodeParsingResult.Success)
                        {
                            return leftNodeParsingResult;
                        }

                        var rightNodeParsingResult = DetermineInternalValueType(binaryInstructionNode.RightNode, false);
                        if (!rightNodeParsingResult.Success)
                        {
                            return rightNodeParsingResult;
                        }

                        var leftNode = binaryInstructionNode.LeftNode as NodeWithTemporaryVariable;
                        var rightNode = binaryInstructionNode.RightNode as NodeWithTemporaryVariable;

                        if ((leftNode != null && leftNode.OperandTypes.Count > 1)
                            || (rightNode != null && rightNode.OperandTypes.Count > 1))
                        {
                            // Narrowing for instruction nodes uses the instruction operator's base
                            // type, not the expression operator's.
                            TryToAssignOperandType(binaryInstructionNode);

                            if (leftNode != null && leftNode.OperandTypes.Count > 1)
                            {
                                leftNode.RuleResults.Add(new RuleResult
                                {
                                    State = LadderValidationStates.MultiOperandCustomMessage,
                                    Elements = new[]
									{
										LocalizationResources.MultiOperandTooMuchResult
									}
                                });

                                return new NodeParseResult
                                {
                                    Success = false,
                                    Node = leftNode
                                };
                            }

                            if (rightNode != null && rightNode.OperandTypes.Count > 1)
                            {
                                rightNode.RuleResults.Add(new RuleResult
                                {
                                    State = LadderValidationStates.MultiOperandCustomMessage,
                                    Elements = new[]
									{
										LocalizationResources.MultiOperandTooMuchResult
									}
                                });

                                return new NodeParseResult
                                {
                                    Success = false,
                                    Node = rightNode
                                };
                            }
                        }

                        string instructionString;

                        // When IsSingleBinaryInstruction accepts the node, its own text is checked
                        // as is. Otherwise the text is rebuilt from placeholder values, as for
                        // expressions.
                        if (IsSingleBinaryInstruction(binaryInstructionNode, isLastNode))
                        {
                            instructionString = binaryInstructionNode.ToString();
                        }
                        else
                        {
                            string leftFormattedValue = MultiOperandHelper.GetRandomVariable(binaryInstructionNode.LeftNode);
                            string rightFormattedValue = MultiOperandHelper.GetRandomVariable(binaryInstructionNode.RightNode);

                            instructionString = string.Format(binaryInstructionNode.Token.Format(), binaryInstructionNode.Token, leftFormattedValue, rightFormattedValue);
                        }

                        if (isLastNode)
                        {
                            if (!MultiOperandHelper.ValidateLastExpression(binaryInstructionNode, instructionString))
                            {
                                return new NodeParseResult
                                {
                                    Success = false,
                                    Node = binaryInstructionNode
                                };
                            }
                        }
                        else
                        {
                            if (!MultiOperandHelper.ValidateExpression(binaryInstructionNode, instructionString))
                            {
                                return new NodeParseResult
                                {
                                    Success = false,
                                    Node = binaryInstructionNode
                                };
                            }
                        }
                    }
                    else
                    {
                        var unaryInstruction = node as UnaryNode;

                        if (unaryInstruction != null)
                        {
                            // Each argument is resolved in order, and the first failing argument
                            // ends the walk.
                            foreach (Node argumentNode in unaryInstruction.ArgumentNode)
                            {
                                NodeParseResult unaryInstructionNodeParsingResult = DetermineInternalValueType(argumentNode, false);

                                if (!unaryInstructionNodeParsingResult.Success)
                                {
                                    return unaryInstructionNodeParsingResult;
                                }

                                // A successful child call returns the argument node itself, so
                                // this reads that argument's remaining operand types. There is no
                                // narrowing step for unary nodes, so any argument with more than
                                // one type fails here.
                                var nodeWithVariable = unaryInstructionNodeParsingResult.Node as NodeWithTemporaryVariable;

                                if (nodeWithVariable != null && nodeWithVariable.OperandTypes.Count > 1)
                                {
                                    nodeWithVariable.RuleResults.Add(new RuleResult
                                    {
                                        State = LadderValidationStates.MultiOperandCustomMessage,
                                        Elements = new[]
										{
											LocalizationResources.MultiOperandTooMuchResult
										}
                                    });

                                    return new NodeParseResult
                                    {
                                        Success = false,
                                        Node = nodeWithVariable
                                    };
                                }
                            }

                            // The token comes first so that it fills {0} in the token's format,
                            // and the arguments then fill {1}, {2} and so on in argument order.
                            var instructionValues = new List<object> { unaryInstruction.Token.ToString() };

                            foreach (Node argumentNode in unaryInstruction.ArgumentNode)
                            {
                                instructionValues.Add(MultiOperandHelper.GetRandomVariable(argumentNode));
                            }

                            string instructionString = string.Format(unaryInstruction.Token.Format(), instructionValues.ToArray());

                            if (isLastNode)
                            {
                                if (!MultiOperandHelper.ValidateLastExpression(unaryInstruction, instructionString))
                                {
                                    return new NodeParseResult
                                    {
                                        Success = false,
                                        Node = unaryInstruction
                                    };
                                }
                            }
                            else
                            {
                                if (!MultiOperandHelper.ValidateExpression(unaryInstruction, instructionString))
                                {
                                    return new NodeParseResult
                                    {
                                        Success = false,
                                        Node = unaryInstruction
                                    };
                                }
                            }
                        }
                        else
                        {
                            var operandNodeWithTempVariable = node as OperandNodeWithTemporaryVariable;

                            if (operandNodeWithTempVariable != null)
                            {
                                // An operand with a temporary variable has no children, so its own
                                // text is the string that gets checked.
                                string operandString = operandNodeWithTempVariable.ToString();

                                if (isLastNode)
                                {
                                    if (!MultiOperandHelper.ValidateLastExpression(operandNodeWithTempVariable, operandString))
                                    {
                                        return new NodeParseResult
                                        {
                                            Success = false,
                                            Node = operandNodeWithTempVariable
                                        };
                                    }
                                }
                                else
                                {
                                    if (!MultiOperandHelper.ValidateExpression(operandNodeWithTempVariable, operandString))
                                    {
                                        return new NodeParseResult
                                        {
                                            Success = false,
                                            Node = operandNodeWithTempVariable
                                        };
                                    }
                                }
                            }
                        }
                    }
                }

                // Inner nodes must end with at least one operand type, because a parent needs a
                // type to pick a placeholder value. A node whose list was emptied or never filled
                // fails here.
                if (!isLastNode)
                {
                    if (!nodeWithTemporaryVariable.OperandTypes.Any())
                    {
                        return new NodeParseResult
                        {
                            Success = false,
                            Node = nodeWithTemporaryVariable
                        };
                    }
                }
            }
            else
            {
                // Node should be operand node
                var operandValueNode = node as OperandNode;

                if (operandValueNode == null)
                {
                    // Any node that has neither a temporary variable nor is an operand node stops
                    // the walk with an exception rather than a failed result.
                    throw new InvalidOperationException();
                }
            }

            return new NodeParseResult
            {
                Success = true,
                Node = node
            };
        }

        #region Methods - TryToAssignOperandType

        /// <summary>
        /// Narrows the operand type lists of an expression's children, but only for operators that
        /// take both a left and a right operand. Other operators leave the lists as they are. A
        /// list is only changed when it holds more than one type.
        /// </summary>
        private static void TryToAssignOperandType(BinaryExpressionNode binaryExpressionNode)
        {
            if (binaryExpressionNode.Token.BinaryExpressionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.OperatorWithLeftAndRightOperand)
            {
                var leftNode = binaryExpressionNode.LeftNode as NodeWithTemporaryVariable;
                var rightNode = binaryExpressionNode.RightNode as NodeWithTemporaryVariable;

                if (leftNode != null && leftNode.OperandTypes.Count > 1)
                {
                    var rightOperandNode = binaryExpressionNode.RightNode as OperandNode;

                    if (rightOperandNode != null)
                    {
                        // Every ConversionMap entry whose list contains the literal operand's type
                        // replaces the left list with that entry's key. The loop does not stop at
                        // a match, so the last matching entry in enumeration order wins. For
                        // example, with K1→[A,B] and K2→[B] and a right operand of type B, the
                        // left list ends as [K2].
                        foreach (KeyValuePair<SimpleOperandType, List<SimpleOperandType>> entry in MultiOperandHelper.ConversionMap)
                        {
                            List<SimpleOperandType> listOfConversions = entry.Value;

                            if (listOfConversions.Any(v => v == rightOperandNode.OperandType))
                            {
                                leftNode.OperandTypes.Clear();
                                leftNode.OperandTypes.Add(entry.Key);
                            }
                        }
                    }

                    // This runs after the map step and can override it. If the right child has
                    // settled on one type that has a placeholder value and the left list allows
                    // it, the left list takes that same type.
                    if (rightNode != null && rightNode.OperandTypes.Count == 1 && MultiOperandHelper.RandomTempValues.ContainsKey(rightNode.OperandType) && leftNode.OperandTypes.Contains(rightNode.OperandType))
                    {
                        leftNode.OperandTypes.Clear();
                        leftNode.OperandTypes.Add(rightNode.OperandType);
                    }
                }

                // The right side is narrowed after the left. So a left list cut down to one type
                // above can now serve as the single type the right list matches against.
                if (rightNode != null && rightNode.OperandTypes.Count > 1)
                {
                    var leftOperandNode = binaryExpressionNode.LeftNode as OperandNode;

                    if (leftOperandNode != null)
                    {
                        foreach (KeyValuePair<SimpleOperandType, List<SimpleOperandType>> entry in MultiOperandHelper.ConversionMap)
                        {
                            List<SimpleOperandType> listOfConversions = entry.Value;

                            if (listOfConversions.Any(v => v == leftOperandNode.OperandType))
                            {
                                rightNode.OperandTypes.Clear();
                                rightNode.OperandTypes.Add(entry.Key);
                            }
                        }
                    }

                    if (leftNode != null && leftNode.OperandTypes.Count == 1 && MultiOperandHelper.RandomTempValues.ContainsKey(leftNode.OperandType) && rightNode.OperandTypes.Contains(leftNode.OperandType))
                    {
                        rightNode.OperandTypes.Clear();
                        rightNode.OperandTypes.Add(leftNode.OperandType);
                    }
                }
            }
        }

        /// <summary>
        /// Same narrowing rules as the expression version, read through the instruction operator's
        /// base type.
        /// </summary>
        private static void TryToAssignOperandType(BinaryInstructionNode binaryInstructionNode)
        {
            if (binaryInstructionNode.Token.BinaryInstructionOperatorEntityOperator.BaseOperatorType == BaseOperatorType.OperatorWithLeftAndRightOperand)
            {
                var leftNode = binaryInstructionNode.LeftNode as NodeWithTemporaryVariable;
                var rightNode = binaryInstructionNode.RightNode as NodeWithTemporaryVariable;

                if (leftNode != null && leftNode.OperandTypes.Count > 1)
                {
                    var rightOperandNode = binaryInstructionNode.RightNode as OperandNode;

                    if (rightOperandNode != null)
                    {
                        foreach (KeyValuePair<SimpleOperandType, List<SimpleOperandType>> entry in MultiOperandHelper.ConversionMap)
                        {
                            List<SimpleOperandType> listOfConversions = entry.Value;

                            if (listOfConversions.Any(v => v == rightOperandNode.OperandType))
                            {
                                leftNode.OperandTypes.Clear();
                                leftNode.OperandTypes.Add(entry.Key);
                            }
                        }
                    }

                    // As for expressions, a settled right child with a placeholder value overrides
                    // the map result, but only when the left list already contains that type.
                    if (rightNode != null && rightNode.OperandTypes.Count == 1 && MultiOperandHelper.RandomTempValues.ContainsKey(rightNode.OperandType) && leftNode.OperandTypes.Contains(rightNode.OperandType))
                    {
                        leftNode.OperandTypes.Clear();
                        leftNode.OperandTypes.Add(rightNode.OperandType);
                    }
                }

                if (rightNode != null && rightNode.OperandTypes.Count > 1)
                {
                    var leftOperandNode = binaryInstructionNode.LeftNode as OperandNode;

                    if (leftOperandNode != null)
                    {
                        foreach (KeyValuePair<SimpleOperandType, List<SimpleOperandType>> entry in MultiOperandHelper.ConversionMap)
                        {
                            List<SimpleOperandType> listOfConversions = entry.Value;

                            if (listOfConversions.Any(v => v == leftOperandNode.OperandType))
                            {
                                rightNode.OperandTypes.Clear();
                                rightNode.OperandTypes.Add(entry.Key);
                            }
                        }
                    }

                    // The right list follows the left child only when the left has exactly one
                    // type with a placeholder value that the right list already allows. Otherwise
                    // the map step's choice stands.
                    if (leftNode != null && leftNode.OperandTypes.Count == 1 && MultiOperandHelper.RandomTempValues.ContainsKey(leftNode.OperandType) && rightNode.OperandTypes.Contains(leftNode.OperandType))
                    {
                        rightNode.OperandTypes.Clear();
                        rightNode.OperandTypes.Add(leftNode.OperandType);
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
