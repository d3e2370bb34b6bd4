/*
 * Assigns temporary memory addresses to the intermediate results of a parsed expression tree,
 * tracks those addresses with the parser engine, and caches parse results by parser flag.
 * ManageTemporaryValues walks the tree children first, then asks AffectTempValue to give each
 * non-final node a temporary. AffectTempValue reuses a free child address of the same operand type
 * when it can, otherwise asks FindFreeMemory, and records the choice in parser.DictTempAddress.
 * HoldTempAddress registers the collected addresses with the engine under the current view model's
 * entity id, and ReleaseTempAddress unregisters them and empties the tracking collections. Dispose
 * runs the release and resets the flag.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    public partial class MultiOperandInstructionParser : InstructionParser, IMultiOperandInstructionParser
    {
        /// <summary>
        /// Walks the tree children first and returns the first failing result as soon as one
        /// appears. Only the caller's top-level node can have isLastInstruction true, because every
        /// recursive call passes false, so the root never gets a temporary of its own. On failure
        /// the returned node is the one whose allocation failed, and its RuleResults holds the
        /// error.
        /// </summary>
        private NodeParseResult ManageTemporaryValues(IInternalParser parser, Node node, bool isLastInstruction)
        {
            var binaryExpressionNode = node as BinaryExpressionNode;
            if (binaryExpressionNode != null)
            {
                // Children are handled before their parent so that their temporaries already exist
                // when GetTempVariable builds the parent's candidates from them.
                var resultLeftNode = this.ManageTemporaryValues(parser, binaryExpressionNode.LeftNode, false);
                if (!resultLeftNode.Success)
                {
                    return resultLeftNode;
                }
                var resultRightNode = this.ManageTemporaryValues(parser, binaryExpressionNode.RightNode, false);
                if (!resultRightNode.Success)
                {
                    return resultRightNode;
                }
                if (!isLastInstruction)
                {
                    var posLeftNode = GetTempVariable(parser, binaryExpressionNode.LeftNode);
                    var posRightNode = GetTempVariable(parser, binaryExpressionNode.RightNode);
                    // The left candidate comes first, so when both children match the node's type
                    // and are free, the left child's address is reused.
                    var possibilities = new List<KeyValuePair<SimpleOperandType, string>> { posLeftNode, posRightNode };
                    if (!AffectTempValue(parser, binaryExpressionNode, possibilities))
                    {
                        return new NodeParseResult { Success = false, Node = binaryExpressionNode };
                    }
                }
            }
            else
            {
                var binaryInstructionNode = node as BinaryInstructionNode;
                if (binaryInstructionNode != null)
                {
                    // For a final Sets instruction whose two sides are both IsAlone, the children
                    // are not walked at all and get no temporaries. Such a node always has
                    // isLastInstruction true, so the assignment block below is skipped for it as
                    // well.
                    if (!IsSingleBinaryInstruction(binaryInstructionNode, isLastInstruction))
                    {
                        var resultLeftNode = this.ManageTemporaryValues(parser, binaryInstructionNode.LeftNode, false);
                        if (!resultLeftNode.Success)
                        {
                            return resultLeftNode;
                        }
                        var resultRightNode = this.ManageTemporaryValues(parser, binaryInstructionNode.RightNode, false);
                        if (!resultRightNode.Success)
                        {
                            return resultRightNode;
                        }
                    }
                    if (!isLastInstruction)
                    {
                        var posLeftNode = GetTempVariable(parser, binaryInstructionNode.LeftNode);
                        var posRightNode = GetTempVariable(parser, binaryInstructionNode.RightNode);
                        var possibilities = new List<KeyValuePair<SimpleOperandType, string>> { posLeftNode, posRightNode };
                        if (!AffectTempValue(parser, binaryInstructionNode, possibilities))
                        {
                            return new NodeParseResult { Success = false, Node = binaryInstructionNode };
                        }
                    }
                }
                else
                {
                    var unaryNode = node as UnaryNode;
                    if (unaryNode != null)
                    {
                        // Every argument is processed in order, and the walk stops at the first
                        // argument that fails.
                        foreach (var argumentNode in unaryNode.ArgumentNode)
                        {
                            var result = this.ManageTemporaryValues(parser, argumentNode, false);
                            if (!result.Success)
                            {
                                return result;
                            }
                        }
                        if (!isLastInstruction)
                        {
                            // Builds one candidate per argument, in argument order, so an earlier
                            // argument's address takes precedence over a later one.
                            var possibilities = new List<KeyValuePair<SimpleOperandType, string>>();
                            foreach (var argumentNode in unaryNode.ArgumentNode)
                            {
                                possibilities.Add(GetTempVariable(parser, argumentNode));
                            }
                            if (!AffectTempValue(parser, unaryNode, possibilities))
                            {
                                return new NodeParseResult { Success = false, Node = unaryNode };
                            }
                        }
                    }
                    else
                    {
                        // A leaf that needs a temporary has no children to reuse from, so the
                        // empty candidate list forces a fresh address from FindFreeMemory.
                        var nodeWithTemporaryVariable = node as OperandNodeWithTemporaryVariable;
                        if (nodeWithTemporaryVariable != null)
                        {
                            var possibilities = new List<KeyValuePair<SimpleOperandType, string>>();
                            if (!AffectTempValue(parser, nodeWithTemporaryVariable, possibilities))
                            {
                                return new NodeParseResult { Success = false, Node = nodeWithTemporaryVariable };
                            }
                        }
                        else
                        {
                            // A plain operand needs no temporary. Any node that matches none of
                            // the handled types throws.
                            var operandNode = node as OperandNode;
                            if (operandNode == null)
                            {
                                throw new System.InvalidOperationException();
                            }
                        }
                    }
                }
            }
            return new NodeParseResult { Success = true, Node = node };
        }

        /// <summary>
        /// Takes the first candidate whose type equals node.OperandType and whose address
        /// IsAddressUsed reports as unused, otherwise it falls back to FindFreeMemory. For example,
        /// for an Int node with candidates (Float, "B") and (Int, "A"), "B" is skipped for its type
        /// and "A" is taken if free, otherwise a new address is searched for. When the search
        /// fails, the error is added to node.RuleResults, TemporaryVariable is left unchanged, and
        /// the method returns false.
        /// </summary>
        private bool AffectTempValue(IInternalParser parser, NodeWithTemporaryVariable node, List<KeyValuePair<SimpleOperandType, string>> possibilities)
        {
            var affected = false;
            foreach (var possibility in possibilities)
            {
                if (possibility.Key == node.OperandType)
                {
                    if (!IsAddressUsed(parser, possibility.Value))
                    {
                        node.TemporaryVariable = possibility.Value;
                        affected = true;
                        break;
                    }
                }
            }
            if (!affected)
            {
                var memoryFinderResult = FindFreeMemory(parser, node.OperandType);
                if (memoryFinderResult.Success)
                {
                    node.TemporaryVariable = memoryFinderResult.Address;
                }
                else
                {
                    node.RuleResults.Add(memoryFinderResult.Error);
                    return false;
                }
            }
            // Runs for both a reused and a freshly found address, so every assigned temporary ends
            // up recorded in parser.DictTempAddress.
            AddAddressUsage(node.TemporaryVariable, parser.DictTempAddress);
            return true;
        }

        /// <summary>
        /// True only when the node is the final instruction, its operator is Sets, and both sides
        /// are IsAlone.
        /// </summary>
        private static bool IsSingleBinaryInstruction(BinaryInstructionNode binaryInstructionNode, bool isLastInstruction)
        {
            return isLastInstruction && binaryInstructionNode.Token.BinaryInstructionOperatorEntityOperator.BinaryInstructionOperator == BinaryInstructionOperator.Sets && binaryInstructionNode.LeftNode.IsAlone &&
                   binaryInstructionNode.RightNode.IsAlone;
        }
        
        /// <summary>
        /// A cached result counts only if the parser's current flag equals the requested flag, so
        /// an entry stored under any other flag is ignored here.
        /// </summary>
        protected bool HasPreviousResult<T>(ParserFlag parserFlag) where T : ParseResult
        {
            return _parserFlag == parserFlag && _previousResults.ContainsKey(parserFlag) && (_previousResults[parserFlag]) is T;
        }

        /// <summary>
        /// Makes no checks of its own: a missing flag throws KeyNotFoundException and a result of
        /// another type gives null, so call HasPreviousResult first.
        /// </summary>
        protected T GetPreviousResult<T>(ParserFlag parserFlag) where T : ParseResult
        {
            return _previousResults[parserFlag] as T;
        }

        /// <summary>
        /// Inserts the result or overwrites the one already stored for the flag, so only the latest
        /// result per flag is kept.
        /// </summary>
        protected void SetNewResult<T>(ParserFlag parserFlag, T result) where T : ParseResult
        {
            if (_previousResults.ContainsKey(parserFlag))
            {
                _previousResults[parserFlag] = result;
            }
            else
            {
                _previousResults.Add(parserFlag, result);
            }
        }

        /// <summary>
        /// Unregisters each collected address under the id of the first view model that is set,
        /// checked in the order instruction line, ladder operator, ladder comparator. The three
        /// tracking collections are cleared even when no view model is set.
        /// </summary>
        private void ReleaseTempAddress()
        {
            if (_instructionLineViewModel != null || _ladderOperatorViewModel != null || _ladderComparatorViewModel != null)
            {
                // Removing duplicates ensures each address is unregistered only once, even if
                // several nodes reused it.
                _allTempAddressUsed = _allTempAddressUsed.Distinct().ToList();
                if (_instructionLineViewModel != null)
                {
                    foreach (var memoryObject in _allTempAddressUsed)
                    {
                        _instructionParserEngine.UnregisterTempObjectForMultiOperand(memoryObject, _instructionLineViewModel.InstructionLineEntity.Id, PouType);
                    }
                }
                else if (_ladderOperatorViewModel != null)
                {
                    foreach (var memoryObject in _allTempAddressUsed)
                    {
                        _instructionParserEngine.UnregisterTempObjectForMultiOperand(memoryObject, _ladderOperatorViewModel.Entity.Id, PouType);
                    }
                }
                else if (_ladderComparatorViewModel != null)
                {
                    foreach (var memoryObject in _allTempAddressUsed)
                    {
                        _instructionParserEngine.UnregisterTempObjectForMultiOperand(memoryObject, _ladderComparatorViewModel.Entity.Id, PouType);
                    }
                }
            }
            _dictTempAddress.Clear();
            _allTempAddressUsed.Clear();
            _dictLastAddressUsedInPg.Clear();
        }

        /// <summary>
        /// Mirrors ReleaseTempAddress with Register calls, but leaves the tracking collections
        /// intact so a later release can undo the registration.
        /// </summary>
        private void HoldTempAddress()
        {
            if (_instructionLineViewModel != null || _ladderOperatorViewModel != null || _ladderComparatorViewModel != null)
            {
                // Removing duplicates ensures each address is registered only once, even if
                // several nodes reused it.
                _allTempAddressUsed = _allTempAddressUsed.Distinct().ToList();
                if (_instructionLineViewModel != null)
                {
                    foreach (var memoryObject in _allTempAddressUsed)
                    {
                        _instructionParserEngine.RegisterTempObjectForMultiOperand(memoryObject, _instructionLineViewModel.InstructionLineEntity.Id, PouType);
                    }
                }
                else if (_ladderOperatorViewModel != null)
                {
                    foreach (var memoryObject in _allTempAddressUsed)
                    {
                        _instructionParserEngine.RegisterTempObjectForMultiOperand(memoryObject, _ladderOperatorViewModel.Entity.Id, PouType);
                    }
                }
                else if (_ladderComparatorViewModel != null)
                {
                    foreach (var memoryObject in _allTempAddressUsed)
                    {
                        _instructionParserEngine.RegisterTempObjectForMultiOperand(memoryObject, _ladderComparatorViewModel.Entity.Id, PouType);
                    }
                }
            }
        }

        /// <summary>
        /// Releases the held temporaries, resets the flag to BuildAll so that cached results stored
        /// under other flags no longer pass HasPreviousResult, and then calls
        /// RemovePreviousUdfCall.
        /// </summary>
        public override void Dispose()
        {
            ReleaseTempAddress();
            _parserFlag = ParserFlag.BuildAll;
            RemovePreviousUdfCall();
        }
    }
}
