/*
 * Part of the multi-operand instruction parser. It reads an expression from whichever source the
 * parser was built on: an instruction line, a ladder operator, a ladder comparator or a rung
 * controller. It strips the bracket wrapper from the expression and flags it as an operation, a
 * comparison or another instruction. It then checks whether the parsed node tree can be split into
 * multi-operand instructions, assigns temporary memory addresses and writes the raw, displayed and
 * compiled instruction lists between MULTIOP markers. On failure it copies the unchanged
 * instruction into those lists and records errors. The methods share the instance's Type flags,
 * _resultingInstruction, _comparisonOperator and the temporary-address dictionaries, so they
 * depend on the order in which the parse calls them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    public partial class MultiOperandInstructionParser : InstructionParser, IMultiOperandInstructionParser
    {
        #region Getters
        
        /// <summary>
        /// Picks the text source in this order: instruction line, ladder operator, ladder
        /// comparator, then rung controller. useSymbol only affects the ladder operator and
        /// comparator sources, where it chooses the symbolic or the address form of the expression.
        /// It throws when no source is set.
        /// </summary>
        private string GetExpression(bool useSymbol, bool replaceDisplayedAddress = true)
        {
            string output;

            if (_instructionLineViewModel != null)
            {
                output = Utils.CleanInstruction(_instructionLineViewModel.InstText);
            }
            else if (_ladderOperatorViewModel != null)
            {
                output = Utils.CleanInstruction(useSymbol
                    ? _ladderOperatorViewModel.SymbolOperationExpression
                    : _ladderOperatorViewModel.OperationExpression);
            }
            else if (_ladderComparatorViewModel != null)
            {
                output = Utils.CleanInstruction(useSymbol
                        ? _ladderComparatorViewModel.SymbolComparisonExpression
                        : _ladderComparatorViewModel.ComparisonExpression);
            }
            else if (_rungController != null)
            {
                output = Utils.CleanInstruction(_expression);
            }
            else
            {
                throw new InvalidOperationException();
            }

            // Returning here skips the service-locator lookup and the UDF conversion, so the
            // caller gets the cleaned display text exactly as the user typed it.
            if (!replaceDisplayedAddress)
            {
                return output;
            }

            // The relations are looked up for the parent POU, which GetParentPouId resolves with
            // the same source order as above. InstructionValidator.UserToInternalUdfFormat then
            // rewrites the user-facing UDF form of the text into its internal form for that POU.
            var udfPouRelation = (ServiceLocator.Current.GetInstance(typeof(IUserFunctionObjectsRelation)) as IUserFunctionObjectsRelation).GetCurrentPouRelations(GetParentPouId(), false);
            return InstructionValidator.UserToInternalUdfFormat(output, udfPouRelation, true);
        }

        /// <summary>
        /// Returns the Guid of the POU that owns the current source by casting the POU to EntityId.
        /// The three view models reach it through their parent rung. The rung controller reads its
        /// own PouController instead. It throws when no source is set, like GetExpression.
        /// </summary>
        private Guid GetParentPouId()
        {
            if (_instructionLineViewModel != null)
            {
                return ((Entities.EntityId) _instructionLineViewModel.ParentRung.PouController.Pou).Id;
            }

            if (_ladderOperatorViewModel != null)
            {
                return ((Entities.EntityId) _ladderOperatorViewModel.ParentRung.PouController.Pou).Id;
            }

            if (_ladderComparatorViewModel != null)
            {
                return ((Entities.EntityId) _ladderComparatorViewModel.ParentRung.PouController.Pou).Id;
            }

            if (_rungController != null)
            {
                return ((Entities.EntityId) _rungController.PouController.Pou).Id;
            }

            throw new InvalidOperationException();
        }
        #endregion

        #region Parse
        /// <summary>
        /// Resolves PouType lazily. A type that was already assigned is kept, and the lookup only
        /// runs while the type is None. Unlike GetParentPouId, the lookup passes the id of the rung
        /// entity, not the POU id. The sources are checked in a different order here (operator,
        /// comparator, instruction line, rung controller), which only matters if more than one is
        /// set.
        /// </summary>
        private bool AssignEntityToPou()
        {
            if (PouType == IlLadderPouType.None)
            {
                if (_ladderOperatorViewModel != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, ((Entities.EntityId) _ladderOperatorViewModel.ParentRung.Entity).Id);
                }
                else if (_ladderComparatorViewModel != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, ((Entities.EntityId) _ladderComparatorViewModel.ParentRung.Entity).Id);
                }
                else if (_instructionLineViewModel != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, ((Entities.EntityId) _instructionLineViewModel.ParentRung.Entity).Id);
                }
                else if (_rungController != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, ((Entities.EntityId) _rungController.Entity).Id);
                }
                else
                {
                    throw new InvalidOperationException();
                }

                // A lookup that still yields None makes the caller treat the entity as belonging
                // to no IL or ladder POU and stop.
                if (PouType == IlLadderPouType.None)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For ladder comparators and ladder operators, the expression is passed through unchanged
        /// and only the matching Type flag is added. For instruction lines and rung controllers,
        /// every piece the helper hands to the lambda is unwrapped, and its Type flag is added with
        /// |=. Flags therefore build up across pieces and across calls. It returns false, with the
        /// original text, when unwrapping leaves nothing.
        /// </summary>
        private bool ExtractExpression(string rawExpression, out string resultingInstruction)
        {
            if (_ladderComparatorViewModel != null)
            {
                Type |= InstructionType.Comparison;
            }
            else if (_ladderOperatorViewModel != null)
            {
                Type |= InstructionType.Operation;
            }
            else if (_instructionLineViewModel != null || _rungController != null)
            {
                // The original text is kept so it can be handed back through the out parameter if
                // unwrapping produces an empty or whitespace result.
                var oldRawExpression = rawExpression;

                rawExpression = Utils.ApplyActionOnString(oldRawExpression, i =>
                {
                    if (i.EndsWith("]"))
                    {
                        // If there is no '[' at all, IndexOf returns -1 and contentStart becomes
                        // 0. contentEnd is the index just before the closing ']', which the
                        // EndsWith check guarantees is present. The substring is therefore
                        // everything between the first '[' and the last ']'.
                        var contentStart = i.IndexOf('[') + 1;
                        var contentEnd = i.LastIndexOf(']') - 1;
                        var bracketContent = i.Substring(contentStart, contentEnd - contentStart + 1);

                        var displaySymbol = false;
                        if (_instructionLineViewModel != null)
                        {
                            displaySymbol = _instructionLineViewModel.DisplaySymbols;
                        }

                        // The bracket content is parsed only to learn its operator. The view's
                        // DisplaySymbols setting is passed so symbolic names are read the same way
                        // they are shown, and rung controllers always use false.
                        var binaryInstruction = new ProgramValidation.Models.BinaryInstruction(bracketContent, displaySymbol);

                        if (binaryInstruction.BinaryInstructionOperator != BinaryInstructionOperator.Sets
                        && binaryInstruction.BinaryInstructionOperator != BinaryInstructionOperator.None)
                        {
                            // Two-character operators need their own separators. Splitting
                            // "%MW0<=5" on the single characters "=", "<" and ">" would give three
                            // parts ("%MW0", "", "5") and fail the check for exactly two parts.
                            // Splitting on "<=" gives two.
                            var isMultiCharOperator = binaryInstruction.BinaryInstructionOperator == BinaryInstructionOperator.Different
                                || binaryInstruction.BinaryInstructionOperator == BinaryInstructionOperator.LessOrEquals
                                || binaryInstruction.BinaryInstructionOperator == BinaryInstructionOperator.GreaterOrEquals;

                            var split = isMultiCharOperator ? i.Split(new[] { "<>", "<=", ">=" }, StringSplitOptions.None) : i.Split(new[] { "=", "<", ">" }, StringSplitOptions.None);

                            // Exactly two parts means the operator appears once in the whole
                            // piece. A piece where the operator appears more than once falls
                            // through to OtherInstruction.
                            if (split.Count() == 2)
                            {
                                var derp = Utils.ReplaceLastOccurrence(i, "]", string.Empty).Trim();
                                // The first '[' is swapped for the marker character so one split
                                // separates the prefix from the expression. For example, "LD
                                // [%MW0>5]" becomes "LDç%MW0>5" and splits into "LD" and "%MW0>5".
                                // Text that already contains the marker splits into more than two
                                // parts and is left as OtherInstruction.
                                var merp = Utils.ReplaceFirstOccurrence(derp, "[", "ç");
                                var herp = merp.Split(new[] { "ç" }, StringSplitOptions.None);

                                if (herp.Count() == 2)
                                {
                                    // An empty prefix, as in "[%MW0>5]", marks an operation. A
                                    // non-empty prefix such as "LD" marks a comparison, and its
                                    // trimmed form is stored in _comparisonOperator for later
                                    // steps. In both cases only the bracketed expression is
                                    // returned.
                                    if (string.IsNullOrEmpty(herp[0]))
                                    {
                                        Type |= InstructionType.Operation;
                                        return herp[1].Trim();
                                    }

                                    Type |= InstructionType.Comparison;
                                    _comparisonOperator = herp[0].Trim();
                                    return herp[1].Trim();
                                }
                            }
                        }
                        else if (binaryInstruction.BinaryInstructionOperator == BinaryInstructionOperator.Sets)
                        {
                            // Assignments are checked for a single ":=", so that an "=" inside the
                            // ":=" token is not counted as a comparison separator.
                            var split = i.Split(new[] {":="}, StringSplitOptions.None);

                            if (split.Count() == 2)
                            {
                                var derp = Utils.ReplaceLastOccurrence(i, "]", string.Empty).Trim();
                                var merp = Utils.ReplaceFirstOccurrence(derp, "[", "ç");
                                var herp = merp.Split(new[] { "ç" }, StringSplitOptions.None);

                                if (herp.Count() == 2)
                                {
                                    if (string.IsNullOrEmpty(herp[0]))
                                    {
                                        Type |= InstructionType.Operation;
                                        return herp[1].Trim();
                                    }

                                    Type |= InstructionType.Comparison;
                                    _comparisonOperator = herp[0].Trim();
                                    return herp[1].Trim();
                                }
                            }
                        }
                        else if (binaryInstruction.UnaryInstructionOperator != UnaryInstructionOperator.None)
                        {
                            // Unary instructions skip the operator-count check and are unwrapped
                            // directly, with the same empty-prefix rule for operation versus
                            // comparison.
                            var derp = Utils.ReplaceLastOccurrence(i, "]", string.Empty).Trim();
                            var merp = Utils.ReplaceFirstOccurrence(derp, "[", "ç");
                            var herp = merp.Split(new[] { "ç" }, StringSplitOptions.None);

                            if (herp.Count() == 2)
                            {
                                if (string.IsNullOrEmpty(herp[0]))
                                {
                                    Type |= InstructionType.Operation;
                                    return herp[1].Trim();
                                }

                                Type |= InstructionType.Comparison;
                                _comparisonOperator = herp[0].Trim();
                                return herp[1].Trim();
                            }
                        }
                    }

                    // Pieces that do not end with "]", and bracketed pieces that fail the checks
                    // above, are returned unchanged and flagged as OtherInstruction.
                    Type |= InstructionType.OtherInstruction;
                    return i;
                });

                if (string.IsNullOrWhiteSpace(rawExpression))
                {
                    resultingInstruction = oldRawExpression;
                    return false;
                }
            }
            else
            {
                throw new InvalidOperationException();
            }

            resultingInstruction = rawExpression;
            return true;
        }

        /// <summary>
        /// Static form of the unwrapping. Every piece ending with "]" yields the trimmed text after
        /// its first '[' whatever its prefix, and Type, _comparisonOperator and any operator checks
        /// are left untouched. For example, "LD [%MW0+1]" yields "%MW0+1". The empty-result rule
        /// matches ExtractExpression.
        /// </summary>
        private static bool ExtractStaticExpression(string rawExpression, out string resultingInstruction)
        {
            var oldRawExpression = rawExpression;

            rawExpression = Utils.ApplyActionOnString(rawExpression, i =>
            {
                if (i.EndsWith("]"))
                {
                    var cleanInstruction = Utils.ReplaceLastOccurrence(i, "]", string.Empty).Trim();
                    var encloseIte = Utils.ReplaceFirstOccurrence(cleanInstruction, "[", "ç");
                    var split = encloseIte.Split(new[] { "ç" }, StringSplitOptions.None);

                    if (split.Count() == 2)
                    {
                        if (string.IsNullOrEmpty(split[0]))
                        {
                            return split[1].Trim();
                        }

                        return split[1].Trim();
                    }
                }

                return i;
            });

            if (string.IsNullOrWhiteSpace(rawExpression))
            {
                resultingInstruction = oldRawExpression;
                return false;
            }

            resultingInstruction = rawExpression;
            return true;
        }

        /// <summary>
        /// Marks the whole parse as failed. The unchanged _resultingInstruction is added once to
        /// each of the raw, displayed and compiled lists so they stay aligned. Type with the Error
        /// flag is copied into the result, and the message is wrapped as a
        /// MultiOperandCustomMessage rule result.
        /// </summary>
        private InstructionsParseResult InvalidateParsing(InstructionsParseResult instructionsParseResult, string message)
        {
            Type |= InstructionType.Error;
            instructionsParseResult.Success = false;
            instructionsParseResult.RawInstructions.Add(_resultingInstruction);
            instructionsParseResult.Instructions.Add(_resultingInstruction);
            instructionsParseResult.CompiledInstructions.Add(_resultingInstruction);
            instructionsParseResult.Type = Type;
            instructionsParseResult.Errors.Add(new RuleResult
            {
                State = LadderValidationStates.MultiOperandCustomMessage,
                Elements = new[] { message }
            });
            return instructionsParseResult;
        }

        /// <summary>
        /// Runs the decomposition pipeline: a structure check, value-type determination, temporary
        /// address assignment, then the offline and online builds. It returns false only when the
        /// structure check or the type step fails. Failures at the address or build stage are
        /// recorded in the result with Success set to false, but the method still returns true, so
        /// callers must read Success.
        /// </summary>
        private bool TreatTemporaryNode(InstructionsParseResult instructionsParseResult, Node node)
        {
            var canDecomposeInMultiOperandInstructionsParseResult = CanDecomposeInMultiOperandInstructions(node);

            if (canDecomposeInMultiOperandInstructionsParseResult.Success)
            {
                // Check the type that needs to be used
                var assignTempNodeType = DetermineInternalValueType(node);

                if (assignTempNodeType.Success)
                {
                    // The address step works on the node returned by the type step, so the
                    // temporary values carry the chosen type.
                    var assignTempNodeAddress = EvaluateNodeTempAddress(assignTempNodeType.Node);

                    if (assignTempNodeAddress.Success)
                    {
                        var offlineInstructions = BuildOfflineInstructions(assignTempNodeAddress.Node);
                        var onlineInstructions = BuildOnlineInstructions(assignTempNodeAddress.Node);

                        if (offlineInstructions.Success && onlineInstructions.Success)
                        {
                            // The raw and displayed lists come from the offline build, while the
                            // compiled list comes from the online build. Each list is framed by a
                            // leading and a trailing "MULTIOP" entry marking where the decomposed
                            // sequence starts and ends.
                            instructionsParseResult.RawInstructions.Add("MULTIOP");
                            instructionsParseResult.RawInstructions.AddRange(offlineInstructions.RawInstructions);
                            instructionsParseResult.RawInstructions.Add("MULTIOP");

                            instructionsParseResult.Instructions.Add("MULTIOP");
                            instructionsParseResult.Instructions.AddRange(offlineInstructions.Instructions);
                            instructionsParseResult.Instructions.Add("MULTIOP");

                            instructionsParseResult.Success = true;
                            instructionsParseResult.Type = offlineInstructions.Type;

                            instructionsParseResult.CompiledInstructions.Add("MULTIOP");
                            instructionsParseResult.CompiledInstructions.AddRange(
                                    BuildCompiledInstructions(onlineInstructions.CompiledInstructions)
                                );
                            instructionsParseResult.CompiledInstructions.Add("MULTIOP");

                            if (_instructionLineViewModel != null)
                            {
                                // Only instruction lines store the compiled decomposition on their
                                // entity. Ladder and rung-controller sources receive it only
                                // through the returned result.
                                _instructionLineViewModel.InstructionLineEntity.AddMultiOperandDecompositionInstructions(instructionsParseResult.CompiledInstructions);
                            }

                            // Called only after both builds succeed, so temporary addresses are
                            // held only for a decomposition that was actually produced.
                            HoldTempAddress();
                        }
                        else
                        {
                            Type |= InstructionType.Error;
                            instructionsParseResult.RawInstructions.Add(_resultingInstruction);
                            instructionsParseResult.Instructions.Add(_resultingInstruction);
                            instructionsParseResult.CompiledInstructions.Add(_resultingInstruction);
                            instructionsParseResult.Success = false;
                            instructionsParseResult.Type = offlineInstructions.Type;
                            instructionsParseResult.Errors.AddRange(offlineInstructions.Errors);
                            instructionsParseResult.Errors.AddRange(onlineInstructions.Errors);
                            // On failure the stored node is reset to the typed node, so the result
                            // saved under BuildTempAddress refers to the node from before address
                            // assignment.
                            assignTempNodeAddress.Node = assignTempNodeType.Node;
                        }
                    }
                    else
                    {
                        AggregateError(instructionsParseResult, assignTempNodeAddress);
                        assignTempNodeAddress.Node = assignTempNodeType.Node;
                    }

                    // Runs for both the success and the failure path of the address and build
                    // steps, so the next parser stage always finds a BuildTempAddress result.
                    SetNewResult(ParserFlag.BuildTempAddress, assignTempNodeAddress);
                }
                else
                {
                    AggregateError(instructionsParseResult, assignTempNodeType);
                    return false;
                }
            }
            else
            {
                AggregateError(instructionsParseResult, canDecomposeInMultiOperandInstructionsParseResult);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Depth-first check that stops at the first node that cannot be decomposed. That node gets
        /// a rule result and is returned with Success false. The axis check runs at every level
        /// before recursing. Binary instructions and binary expressions check their left child
        /// first, then their right child. Operands and other leaf nodes always pass.
        /// </summary>
        private static NodeParseResult CanDecomposeInMultiOperandInstructions(Node node)
        {
            if (IsMultiopAxisNode(node))
            {
                node.RuleResults.Add(new RuleResult
                {
                    State = LadderValidationStates.MultiOperandCustomMessage,
                    Elements = new[] { LocalizationResources.AxisUnsupportedMultiop }
                });
                return new NodeParseResult { Success = false, Node = node };
            }

            var binaryInstrNode = node as BinaryInstructionNode;
            if (binaryInstrNode != null)
            {
                var left = CanDecomposeInMultiOperandInstructions(binaryInstrNode.LeftNode);
                if (!left.Success)
                    return left;

                var right = CanDecomposeInMultiOperandInstructions(binaryInstrNode.RightNode);
                if (!right.Success)
                    return right;

            }
            else
            {
                var binaryExpressionNode = node as BinaryExpressionNode;
                if (binaryExpressionNode != null)
                {
                    var left = CanDecomposeInMultiOperandInstructions(binaryExpressionNode.LeftNode);
                    if (!left.Success)
                        return left;

                    var right = CanDecomposeInMultiOperandInstructions(binaryExpressionNode.RightNode);
                    if (!right.Success)
                        return right;
                }
                else
                {
                    var unaryNode = node as UnaryNode;
                    if (unaryNode != null)
                    {
                        var @operator = unaryNode.Token.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator;
                        // These conversion, swap and truncation operators are rejected only when
                        // combined with other operations. A unary node that is alone is accepted,
                        // and its arguments are still checked below.
                        if ((@operator == UnaryExpressionOperator.AsciiToDInt
                            || @operator == UnaryExpressionOperator.AsciiToFloat
                            || @operator == UnaryExpressionOperator.AsciiToInt
                            || @operator == UnaryExpressionOperator.DIntToAscii
                            || @operator == UnaryExpressionOperator.FloatToAscii
                            || @operator == UnaryExpressionOperator.IntToAscii
                            || @operator == UnaryExpressionOperator.Swap
                            || @operator == UnaryExpressionOperator.Trunc)
                            && !unaryNode.IsAlone)
                        {
                            string message = string.Format(CommonLocalizationResources.CannotBeUsedWithMultiop, unaryNode.Token.UnaryExpressionOperatorEntityOperator.Name);
                            unaryNode.RuleResults.Add(new RuleResult
                            {
                                State = LadderValidationStates.MultiOperandCustomMessage,
                                Elements = new[] { message }
                            });
                            return new NodeParseResult { Success = false, Node = unaryNode };
                        }

                        foreach (var argument in unaryNode.ArgumentNode)
                        {
                            var check = CanDecomposeInMultiOperandInstructions(argument);
                            if (!check.Success)
                                return check;
                        }
                    }
                }
            }

            return new NodeParseResult { Success = true, Node = node };
        }

        /// <summary>
        /// Returns true only when both conditions hold: a binary node has at least one binary
        /// child, so the expression is nested, and its subtree contains an Axis or Table function
        /// block. For example, an axis operand plus a plain constant passes, but an axis operand
        /// combined with a nested binary expression is rejected.
        /// </summary>
        private static bool IsMultiopAxisNode(Node node)
        {
            var binaryIntruction = node as BinaryInstructionNode;
            if (binaryIntruction != null)
            {
                var isTooDeep = binaryIntruction.LeftNode is BinaryInstructionNode
                                        || binaryIntruction.LeftNode is BinaryExpressionNode
                                        || binaryIntruction.RightNode is BinaryInstructionNode
                                        || binaryIntruction.RightNode is BinaryExpressionNode;

                var containsAxis = ContainsAxis(binaryIntruction.LeftNode) || ContainsAxis(binaryIntruction.RightNode);

                return isTooDeep && containsAxis;
            }

            var binaryExpression = node as BinaryExpressionNode;
            if (binaryExpression != null)
            {
                var isTooDeep = binaryExpression.LeftNode is BinaryInstructionNode
                        || binaryExpression.LeftNode is BinaryExpressionNode
                        || binaryExpression.RightNode is BinaryInstructionNode
                        || binaryExpression.RightNode is BinaryExpressionNode;

                var containsAxis = ContainsAxis(binaryExpression.LeftNode) || ContainsAxis(binaryExpression.RightNode);

                return isTooDeep && containsAxis;
            }

            return false;
        }

        /// <summary>
        /// Matches operands whose function block has the extension "Axis" or "Table", ignoring
        /// case. The search goes down through binary instructions and binary expressions only.
        /// Unary node arguments are not searched, so an axis inside a unary call is not detected
        /// here.
        /// </summary>
        private static bool ContainsAxis(Node node)
        {
            var operandNode = node as OperandNode;
            if (operandNode != null)
            {
                return operandNode.Token.SimpleOperand.IsFunctionBlock && operandNode.Token.SimpleOperand.FunctionBlock.HasExtension &&
                       (operandNode.Token.SimpleOperand.FunctionBlock.Extension.Equals("Axis", StringComparison.InvariantCultureIgnoreCase) ||
                        operandNode.Token.SimpleOperand.FunctionBlock.Extension.Equals("Table", StringComparison.InvariantCultureIgnoreCase));
            }

            var binaryIntruction = node as BinaryInstructionNode;
            if (binaryIntruction != null)
            {
                return ContainsAxis(binaryIntruction.LeftNode) || ContainsAxis(binaryIntruction.RightNode);
            }

            var binaryExpression = node as BinaryExpressionNode;
            if (binaryExpression != null)
            {
                return ContainsAxis(binaryExpression.LeftNode) || ContainsAxis(binaryExpression.RightNode);
            }

            return false;
        }

        /// <summary>
        /// Like InvalidateParsing, this adds the unchanged instruction once to each list and copies
        /// Type with Error into the result. Errors come only from the failed entries. Nodes with a
        /// temporary variable use GetRuleResults. Other nodes use their own rule results, or a
        /// generic unexpected-token message built from their token when they have none. Entries
        /// without a node add no error.
        /// </summary>
        private void AggregateError(InstructionsParseResult instructionsParseResult, List<NodeParseResult> parserResults)
        {
            Type |= InstructionType.Error;
            instructionsParseResult.RawInstructions.Add(_resultingInstruction);
            instructionsParseResult.Instructions.Add(_resultingInstruction);
            instructionsParseResult.CompiledInstructions.Add(_resultingInstruction);
            instructionsParseResult.Success = false;
            instructionsParseResult.Type = Type;

            foreach (var res in parserResults.Where(nodePr => !nodePr.Success))
            {
                var tempNode = res.Node as NodeWithTemporaryVariable;
                if (tempNode != null)
                    instructionsParseResult.Errors.AddRange(tempNode.GetRuleResults);
                else if (res.Node != null)
                {
                    if (res.Node.RuleResults.Any())
                        instructionsParseResult.Errors.AddRange(res.Node.RuleResults);
                    else
                        instructionsParseResult.Errors.Add(new RuleResult
                        {
                            State = LadderValidationStates.MultiOperandCustomMessage,
                            Elements = new[] { string.Format(CommonLocalizationResources.MultiOperandUnexpectedToken, res.Node.Token) }
                        });
                }
            }
        }

        private void AggregateError(InstructionsParseResult instructionsParseResult, NodeParseResult parserResult)
        {
            AggregateError(instructionsParseResult, new List<NodeParseResult> { parserResult });
        }

        /// <summary>
        /// Nodes that stand alone need no temporary storage and are returned as a success
        /// unchanged. Otherwise the memory already used in the program must be recorded before
        /// temporary usage is tracked, so that ManageTemporaryValues can pick addresses that do not
        /// collide with it.
        /// </summary>
        private NodeParseResult EvaluateNodeTempAddress(Node node)
        {
            if (node.IsAlone)
            {
                return new NodeParseResult { Success = true, Node = node };
            }

            InitializeMemoryWordUsedInProgram(_dictLastAddressUsedInPg, node, _projectDescriptor);
            ManageTempMemoryUsageInOperation(_dictTempAddress);

            return ManageTemporaryValues(this, node, true);
        }

        /// <summary>
        /// The parameter shares the field's name and hides it inside the method, and the only
        /// caller passes the field itself. With automatic allocation, used memory objects are
        /// collected from the node. With manual allocation, they come from the forced count. The
        /// names are then split by the %MW, %MD and %MF prefixes, and each group sets the last used
        /// index for its own operand type in the dictionary.
        /// </summary>
        private void InitializeMemoryWordUsedInProgram(Dictionary<SimpleOperandType, MemoryObject> dictLastIndexUsedInPg, Node node, Entities.ProjectDescriptor _projectDescriptor)
        {
            var listNameMemoryObjectUsedAndEq = new List<string>();
            if (_projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.Allocation == Entities.PLCObjects.DeviceEntities.AllocationModeEnum.Automatic)
            {
                listNameMemoryObjectUsedAndEq.AddRange(GetAllUsedAndEqUsedMemoryObjectInAllocationAutomatic(node));
            }
            else
            {
                listNameMemoryObjectUsedAndEq.AddRange(GetAllUsedAndEqUsedMemoryObjectInAllocationManual(_projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount));
            }

            InitializeMemoryUsed(listNameMemoryObjectUsedAndEq.Where(a => a.StartsWith("%MW")).ToList(), dictLastIndexUsedInPg, SimpleOperandType.MemoryWord);
            InitializeMemoryUsed(listNameMemoryObjectUsedAndEq.Where(a => a.StartsWith("%MD")).ToList(), dictLastIndexUsedInPg, SimpleOperandType.MemoryDoubleWord);
            InitializeMemoryUsed(listNameMemoryObjectUsedAndEq.Where(a => a.StartsWith("%MF")).ToList(), dictLastIndexUsedInPg, SimpleOperandType.MemoryFloatWord);
        }

        #endregion
    }
}
