/*
 * Walks a ladder grid outward from one element and collects everything reachable through its up,
 * right, down and, on request, left connections into a caller-supplied list. A neighbour is found
 * by probing one grid cell next to the element and picking the first element whose row and column
 * span covers that cell. Function blocks end the walk: they are recorded but never traversed. When
 * temp addresses are written, a function-block output met on the left becomes a synthetic contact
 * built from the static temp-address dictionary and temp-coil list, which the caller must fill
 * beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        /// <summary>
        /// Hack variable to specifically know which conversion type is currently used
        /// </summary>
        public static bool HackUdfb = false;

        private static readonly ILogger _logger = LoggerManager.Get("ProgramConverter");

        /// <summary>
        /// Keyed by function block entity id, then by "Descriptor.Output". Each value is a temp
        /// address that must also be the Descriptor of an entry in _tempCoilEquivalent. It is
        /// static, so its contents persist across every search.
        /// </summary>
        private static readonly Dictionary<Guid, Dictionary<string, string>> _ladderTempAddress
            = new Dictionary<Guid, Dictionary<string, string>>();

        /// <summary>
        /// Looked up by Descriptor during the left-connection branch, where First throws
        /// InvalidOperationException if no entry carries the temp address found in
        /// _ladderTempAddress.
        /// </summary>
        private static readonly IList<LadderEntity> _tempCoilEquivalent = new List<LadderEntity>();

        /// <summary>
        /// Matches two forms: a bracketed "%UDF... := %UDF..." assignment between
        /// PARAM/VAR/RET/RETURN operands with a W, D or F size letter, or an LD/ST of such an
        /// operand with a ":X" bit suffix.
        /// </summary>
        public static readonly Regex UdfbExtraInstructionsRegex = new Regex(@"\[\s*(%UDF(\d+.)*(PARAM|VAR|RET|RETURN)(W|D|F)\d+\s+(:=)\s+%UDF(\d+.)*(PARAM|VAR|RET|RETURN)(W|D|F)\d+)\s*\]|((LD|ST)\s+%UDF(\d+.)*(PARAM|VAR|RET|RETURN)(W|D|F)\d+:X\d+)");

        /// <summary>
        /// Immutable record, set only in the constructor, tying an instruction and its line index
        /// to a function block and, when present, to a ladder entity and temp memory address.
        /// </summary>
        private class SharedInstructionInfo
        {
            private readonly Guid _functionBlockId;

            private readonly Guid? _ladderEntityId;
            private readonly string _tempMemoryAddress;
            private readonly string _instruction;
            private readonly int _lineIndex;

            public Guid FunctionBlockId
            {
                get { return _functionBlockId; }
            }

            public Guid? LadderEntityId
            {
                get { return _ladderEntityId; }
            }

            public string TempMemoryAddress
            {
                get { return _tempMemoryAddress; }
            }

            public string Instruction
            {
                get { return _instruction; }
            }

            public int LineIndex
            {
                get { return _lineIndex; }
            }

            public SharedInstructionInfo(Guid functionBlockId, Guid? ladderEntityId, string tempMemoryAddress, string instruction, int lineIndex)
            {
                _functionBlockId = functionBlockId;
                _ladderEntityId = ladderEntityId;
                _tempMemoryAddress = tempMemoryAddress;
                _instruction = instruction;
                _lineIndex = lineIndex;
            }
        }

        /// <summary>
        /// Groups final elements under one pair of function-block id sequences, those just before
        /// and those just after.
        /// </summary>
        private class FinalElementsDecomposition
        {
            private readonly IList<LadderElementViewModel> _finalElementsViewModel;

            public IEnumerable<LadderElementViewModel> FinalElementsViewModel
            {
                get { return _finalElementsViewModel; }
            }

            public IEnumerable<Guid> FunctionBlockDecompositionJustAfter { get; private set; }

            public IEnumerable<Guid> FunctionBlockDecompositionJustBefore { get; private set; }

            public FinalElementsDecomposition(IEnumerable<Guid> functionBlockDecompositionJustBefore, IEnumerable<Guid> functionBlockDecompositionJustAfter)
            {
                _finalElementsViewModel = new List<LadderElementViewModel>();
                FunctionBlockDecompositionJustBefore = functionBlockDecompositionJustBefore;
                FunctionBlockDecompositionJustAfter = functionBlockDecompositionJustAfter;
            }

            /// <summary>
            /// Uses SequenceEqual, so both sequences must match in the same order and length; null
            /// sequences make it throw.
            /// </summary>
            public bool ContainsSimilarDecomposition(IEnumerable<Guid> functionBlockDecompositionJustBefore, IEnumerable<Guid> functionBlockDecompositionJustAfter)
            {
                return FunctionBlockDecompositionJustBefore.SequenceEqual(functionBlockDecompositionJustBefore)
                       && FunctionBlockDecompositionJustAfter.SequenceEqual(functionBlockDecompositionJustAfter);
            }

            /// <summary>
            /// Compares by Entity.Id, so two view models for one entity count as duplicates; an
            /// empty list accepts anything.
            /// </summary>
            public bool CanFinalElementBeAdded(LadderElementViewModel finalElementViewModel)
            {
                return FinalElementsViewModel.All(l => l.Entity.Id != finalElementViewModel.Entity.Id);
            }

            public void AddFinalElement(LadderElementViewModel finalElementViewModel)
            {
                // Adds without checking, so callers test CanFinalElementBeAdded first to keep ids
                // unique.
                _finalElementsViewModel.Add(finalElementViewModel);
            }
        }
        
        /// <summary>
        /// Depth-first search. connectionFrom is the side the walk arrived through, and that branch
        /// is skipped so it does not step straight back. linkedItems is also the visited set: its
        /// Contains checks stop endless recursion on loops. The start element itself is never
        /// added.
        /// </summary>
        internal static void IncrementalRightSearch(IEnumerable<LadderElementViewModel> allItems, IList<LadderElementViewModel> linkedItems, 
            LadderElementViewModel currentLadderElement, Connections connectionFrom, bool discoverAll, bool writeTempAddress)
        {
            // A null or function-block start stops here, so the walk never passes through a block.
            if (currentLadderElement == null || currentLadderElement.IsFunctionBlock)
            {
                return;
            }

            // To the top connection
            if (currentLadderElement.IsUpConnected && connectionFrom != Connections.Top)
            {
                // Probes the element's rightmost column on the row above its bottom row. Example:
                // Row 3, Height 1, Column 2, Width 1 probes row 2, column 2.
                int nextColumn = currentLadderElement.Column + currentLadderElement.Width - 1;
                int nextRow = currentLadderElement.Row + currentLadderElement.Height - 1 - 1;
                // The match needs the probed cell inside the candidate's rectangle. If rectangles
                // overlap, the order of allItems decides which one wins.
                LadderElementViewModel connectedElem = allItems.FirstOrDefault(i => i.Row <= nextRow && nextRow <= (i.Row + i.Height) - 1 && i.Column <= nextColumn && !(nextColumn > i.Column + i.Width - 1)); // Line and Column

                if (connectedElem != null)
                {
                    var connectedFunctionBlock = connectedElem as LadderFunctionBlockViewModel;
                    // A function block reached vertically is ignored entirely.
                    if (connectedFunctionBlock == null && !linkedItems.Contains(connectedElem))
                    {
                        linkedItems.Add(connectedElem);
                        IncrementalRightSearch(allItems, linkedItems, connectedElem, Connections.Bottom, discoverAll, writeTempAddress);
                    }
                }
            }

            // To the right connection
            if (currentLadderElement.IsRightConnected && connectionFrom != Connections.Right)
            {
                // Probes the column just past the right edge on the bottom row. Example: Column 2,
                // Width 3 covers columns 2 to 4, so column 5 is probed.
                int nextColumn = currentLadderElement.Column + currentLadderElement.Width - 1 + 1;
                int nextRow = currentLadderElement.Row + currentLadderElement.Height - 1;

                LadderElementViewModel connectedElem = allItems.FirstOrDefault(i => i.Row <= nextRow && nextRow <= i.Row + i.Height - 1 && i.Column <= nextColumn && !(nextColumn > i.Column + i.Width - 1)); // Line and Column
                if (connectedElem != null)
                {
                    var connectedFunctionBlock = connectedElem as LadderFunctionBlockViewModel;
                    if (connectedFunctionBlock != null)
                    {
                        // Offset of the probed row inside the block, picking the input pin.
                        // Example: block at Row 4, probe row 6 gives index 2, valid only with at
                        // least three inputs. It cannot be negative, because the match requires
                        // Row <= nextRow.
                        int inputIndex = nextRow - connectedFunctionBlock.Row;
                        if (inputIndex <= connectedFunctionBlock.Inputs.Count() - 1
                            && !connectedFunctionBlock.IsFloating)
                        {
                            // With temp addresses the block is added without a duplicate check, so
                            // it appears once for each connected input.
                            if (writeTempAddress)
                            {
                                linkedItems.Add(connectedFunctionBlock);
                            }
                            else
                            {
                                if (!linkedItems.Contains(connectedFunctionBlock))
                                {
                                    linkedItems.Add(connectedFunctionBlock);
                                }
                            }
                        }
                    }
                    else if (!linkedItems.Contains(connectedElem))
                    {
                        linkedItems.Add(connectedElem);
                        // The neighbour was entered from its left side, so its own left branch is
                        // skipped.
                        IncrementalRightSearch(allItems, linkedItems, connectedElem, Connections.Left, discoverAll, writeTempAddress);
                    }
                }
            }

            // To the bottom connection
            if (currentLadderElement.IsDownConnected && connectionFrom != Connections.Bottom)
            {
                int nextColumn = currentLadderElement.Column + currentLadderElement.Width - 1;
                // Probes the row below the bottom row, in the rightmost column.
                int nextRow = currentLadderElement.Row + currentLadderElement.Height - 1 + 1;
                LadderElementViewModel connectedElem = allItems.FirstOrDefault(i => i.Row <= nextRow && nextRow <= (i.Row + i.Height) - 1 && i.Column <= nextColumn && !(nextColumn > i.Column + i.Width - 1)); // Line and Column

                if (connectedElem != null)
                {
                    var connectedFunctionBlock = connectedElem as LadderFunctionBlockViewModel;
                    if (connectedFunctionBlock == null && !linkedItems.Contains(connectedElem))
                    {
                        linkedItems.Add(connectedElem);
                        IncrementalRightSearch(allItems, linkedItems, connectedElem, Connections.Top, discoverAll, writeTempAddress);
                    }
                }
            }

            // To the left connection. Code generator need this. Not for the CEI comment but for compilation assignment
            if (discoverAll && currentLadderElement.IsLeftConnected && connectionFrom != Connections.Left)
            {
                // Probes the column just left of the element, on its bottom row. This branch runs
                // only when discoverAll is set.
                int nextColumn = currentLadderElement.Column - 1;
                int nextRow = currentLadderElement.Row + currentLadderElement.Height - 1;
                LadderElementViewModel connectedElem = allItems.FirstOrDefault(i => i.Row <= nextRow && nextRow <= (i.Row + i.Height) - 1 && i.Column <= nextColumn && !(nextColumn > i.Column + i.Width - 1)); // Line and Column
                if (connectedElem != null)
                {
                    var connectedFunctionBlock = connectedElem as LadderFunctionBlockViewModel;
                    if (connectedFunctionBlock != null)
                    {
                        // On this side the offset selects an output pin of the block rather than
                        // an input.
                        int inputIndex = nextRow - connectedFunctionBlock.Row;
                        if (inputIndex > connectedFunctionBlock.Outputs.Count() - 1)
                        {
                            // The left branch is the last one, so this return only skips the rest
                            // of it; up, right and down have already been walked.
                            return; // because output number of connectedFunctionBlock is lesser than required connection
                        }

                        if (connectedFunctionBlock.IsFloating)
                        {
                            return; // because not linked to anything else
                        }

                        if (writeTempAddress)
                        {
                            // we need an extra coil to ensure RLO is the input value
                            var output = connectedFunctionBlock.Outputs[inputIndex];
                            // Key example: descriptor "FB1" and output "Q" give "FB1.Q". If the
                            // block or key is absent, nothing is added for this connection.
                            if (!_ladderTempAddress.ContainsKey(connectedFunctionBlock.Entity.Id)
                                || !_ladderTempAddress[connectedFunctionBlock.Entity.Id].ContainsKey(string.Format("{0}.{1}", connectedFunctionBlock.Descriptor, output)))
                            {
                                return;
                            }
                            var tempAddress = _ladderTempAddress[connectedFunctionBlock.Entity.Id][string.Format("{0}.{1}", connectedFunctionBlock.Descriptor, output)];
                            // Throws when no temp coil has this descriptor, unlike the silent
                            // return above.
                            var coilEquivalent = _tempCoilEquivalent.First(t => t.Descriptor == tempAddress);
                            // Copies the temp coil and keeps its id. It becomes a contact placed
                            // at the probed cell and connected left and right, so later steps read
                            // the temp address instead of the block output.
                            var tempEntity = new LadderEntity(coilEquivalent, coilEquivalent.Id)
                                                 {
                                                     Column = nextColumn,
                                                     Row = nextRow,
                                                     ChosenConnection = Connections.Left | Connections.Right,
                                                     ElementType = ProgramElementTypes.Contact,
                                                     ElementName = ProgramElementTypes.Contact.ToString().ToUpperInvariant()
                                                 };

                            // A fresh view model is made on each call, so Contains would never
                            // dedupe it. The walk does not continue from it.
                            linkedItems.Add(new TempLadderContactOrCoilViewModel(tempEntity, null, false));
                            return;
                        }

                        // Without temp addresses the block is recorded once, however many of its
                        // outputs connect.
                        if (!linkedItems.Contains(connectedFunctionBlock))
                        {
                            linkedItems.Add(connectedFunctionBlock);
                        }
                    }
                    else if (!linkedItems.Contains(connectedElem))
                    {
                        linkedItems.Add(connectedElem);
                        // Entered from its right side. discoverAll is passed as true, matching the
                        // only way this branch is reached.
                        IncrementalRightSearch(allItems, linkedItems, connectedElem, Connections.Right, true, writeTempAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Static map from one view model to another, keyed by view-model equality and shared
        /// across all calls like the other static fields here.
        /// </summary>
        private static readonly Dictionary<LadderElementViewModel, LadderElementViewModel> Clones 
            = new Dictionary<LadderElementViewModel, LadderElementViewModel>();
    }
}
