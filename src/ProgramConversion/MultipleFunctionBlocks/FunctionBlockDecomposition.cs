using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    public class FunctionBlockDecomposition : IFunctionBlockDecomposition, IEquatable<IFunctionBlockDecomposition>
    {
        #region Private members

        private readonly int _decompositionNumber;
        protected readonly LadderFunctionBlockViewModel _functionBlock;
        protected readonly IList<IFunctionBlockInputBranch> _inputBranches;
        protected readonly IList<IFunctionBlockOutputBranch> _outputBranches;

        #endregion

        #region Public properties

        /// <summary>
        /// Indicates the decomposition number
        /// </summary>
        public int DecompositionNumber
        {
            get { return _decompositionNumber; }
        }
        /// <summary>
        /// Gets the function block.
        /// </summary>
        public LadderElementViewModel FunctionBlock
        {
            get { return _functionBlock; }
        }
        /// <summary>
        /// Gets the input branches.
        /// </summary>
        public IList<IFunctionBlockInputBranch> InputBranches
        {
            get { return _inputBranches; }
        }
        /// <summary>
        /// Gets the output branches.
        /// </summary>
        public IList<IFunctionBlockOutputBranch> OutputBranches
        {
            get { return _outputBranches; }
        }
        /// <summary>
        /// Gets all ladder view model computed by this decomposition.
        /// </summary>
        public virtual IEnumerable<LadderElementViewModel> AllLadderViewModel
        {
            get
            {
                // The function block comes first, followed by all input and then all output
                // elements. A new list is built on every call, so callers that read this
                // repeatedly pay for the rebuild each time.
                List<LadderElementViewModel> all = new List<LadderElementViewModel> { _functionBlock };
                all.AddRange(_inputBranches.SelectMany(branch => branch.LadderElementsViewModel));
                all.AddRange(_outputBranches.SelectMany(branch => branch.LadderElementsViewModel));
                return all;
            }
        }

        #endregion

        #region Constructor

        public FunctionBlockDecomposition(LadderConversionResult conversionResult,
                                          MultiFbInternalObjects multiFbInternalObjects,
                                          int decompositionNumber)
        {
            _decompositionNumber = decompositionNumber;
            _inputBranches = new List<IFunctionBlockInputBranch>();
            _outputBranches = new List<IFunctionBlockOutputBranch>();

            // Get function block
            LadderEntity functionBlockEntity = conversionResult.LadderEntities.Single(ladderEntity => ladderEntity.ElementType.IsFunctionBlock());

            // The block view model is built from the single function-block entity. Single throws
            // if the conversion result holds none or more than one, so one decomposition handles
            // exactly one block.
            _functionBlock = new LadderFunctionBlockViewModel(functionBlockEntity, null, false);

            // Detect input branches
            for (int branchIndex = 0; branchIndex < _functionBlock.Inputs.Count; branchIndex++)
            {
                // The left end of input branch N is the entity whose last column is the column
                // just before the block, on the block's row plus N, and which connects to the
                // east. SingleOrDefault throws if two entities match, so at most one element may
                // end at each input pin.
                var branchLeftEnd = conversionResult.LadderEntities.SingleOrDefault(ladderEntity => ladderEntity.Column + ladderEntity.ElementType.GetWidth() - 1 == _functionBlock.Column - 1
                                                                                                    && ladderEntity.Row == branchIndex + _functionBlock.Row
                                                                                                    && (ladderEntity.ChosenConnection & Connections.East) == Connections.East);
                if (branchLeftEnd == null)
                {
                    // Every pin gets exactly one entry, void or not, so list position equals pin
                    // index. The later loops rely on this when they compare an index with
                    // IndexInParent.
                    _inputBranches.Add(new FunctionBlockInputVoidBranch(branchIndex));
                    continue;
                }

                var candidates = new List<LadderEntity>();
                FunctionBlockHelper.PopulateBranch(branchLeftEnd, conversionResult.LadderEntities, candidates);
                var branchTopEnd = candidates.Select(elt => new Point(elt.Column, elt.Row)).ToList();

                // Test if the branch is connected to anothe input branch
                bool isOrphan = false;

                // If any cell of this branch is already used by an earlier input branch, the two
                // pins share one network. The later pin is then recorded as void, so each element
                // belongs to only one input branch.
                foreach (var inputBranch in _inputBranches)
                {
                    var orphanBranch = inputBranch.LadderElementsViewModel.Select(elt => new Point(elt.Column, elt.Row));
                    if (orphanBranch.Intersect(branchTopEnd).Any())
                    {
                        candidates.Clear();
                        isOrphan = true;
                    }
                }

                if (isOrphan)
                {
                    _inputBranches.Add(new FunctionBlockInputVoidBranch(branchIndex));
                    continue;
                }

                // Test if the branch is connected to another branch with 2 points
                bool isSharingLeftPoint = candidates.Any(m => m.ElementType == ProgramElementTypes.HidingVariable
                                                              && multiFbInternalObjects.TempAddresses.Contains(m.Descriptor));

                // The order of the tests below matters. A hidden variable whose descriptor is a
                // key of the internal connections wins over one found among the values, and both
                // win over a temp address. A branch that matches several is classified only once,
                // by the first match.
                bool totallySharingPoints = candidates.Any(elt => elt.ElementType == ProgramElementTypes.HidingVariable
                                                                  && multiFbInternalObjects.InternalConnectionAddresses.Keys.Contains(elt.Descriptor));
                bool terminalSharingPoints = candidates.Any(elt => elt.ElementType == ProgramElementTypes.HidingVariable
                                                                  && multiFbInternalObjects.InternalConnectionAddresses.Values.SelectMany(v => v).Contains(elt.Descriptor));



                // Add input branch to output but in the list of main connexity
                if (totallySharingPoints)
                {
                    _inputBranches.Add(new FunctionBlockInputHybridMainBranch(branchIndex, candidates, multiFbInternalObjects));
                }
                // Create an hybrid input with an output: output will be migrated as sub branch of the input branch
                else if (terminalSharingPoints)
                {
                    _inputBranches.Add(new FunctionBlockInputHybridMergeBranch(branchIndex, candidates, multiFbInternalObjects));
                }
                // The connected branch or branch is a main branch
                else if (isSharingLeftPoint)
                {
                    _inputBranches.Add(new FunctionBlockInputJunctionBranch(branchIndex, candidates, multiFbInternalObjects));
                }
                // Simple input
                else
                {
                    _inputBranches.Add(new FunctionBlockInputFixedBranch(branchIndex, candidates, multiFbInternalObjects));
                }
            }

            // Detect output branches
            for (int branchIndex = 0; branchIndex < _functionBlock.Outputs.Count; branchIndex++)
            {
                // The right end of output branch N starts in the first column after the block
                // (Column + Width), on the block's row plus N, and connects to the west. As with
                // inputs, SingleOrDefault throws when two entities match.
                var branchRightEnd = conversionResult.LadderEntities.SingleOrDefault(ladderEntity => ladderEntity.Column == _functionBlock.Column + _functionBlock.Width
                                                                                                     && ladderEntity.Row == _functionBlock.Row + branchIndex
                                                                                                     && (ladderEntity.ChosenConnection & Connections.West) == Connections.West);
                if (branchRightEnd == null)
                {
                    _outputBranches.Add(new FunctionBlockOutputVoidBranch(branchIndex));
                    continue;
                }

                var candidates = new List<LadderEntity>();
                FunctionBlockHelper.PopulateBranch(branchRightEnd, conversionResult.LadderEntities, candidates);

                bool isInJunctionWithInput = candidates.Any(m => m.ElementType == ProgramElementTypes.Coil
                                                                    && multiFbInternalObjects.TempAddresses.Contains(m.Descriptor));
                // The input branch has been merge in to output branch
                if (isInJunctionWithInput)
                {
                    _outputBranches.Add(new FunctionBlockOutputJunctionBranch(branchIndex, candidates, multiFbInternalObjects));
                }
                // The input has not be merged in output branch
                else
                {
                    _outputBranches.Add(new FunctionBlockOutputFixedBranch(branchIndex, candidates, multiFbInternalObjects));
                }
            }

            // This must run after both lists are complete, because each level counts the non-void
            // branches below it.
            SetInputAndOutputBranchExpectedElbowLevel();
        }


        #endregion

        #region Public and protected methods

        /// <summary>
        /// Moves the decomposition from its relative top left origin to the row*xDelta matrix position.
        /// </summary>
        /// <param name="xDelta">The x delta position.</param>
        /// <param name="yDelta">The y delta position.</param>
        public virtual void MoveTo(int xDelta, int yDelta)
        {
            // This is a relative shift, not an absolute position. The block and every branch move
            // by the same deltas.
            _functionBlock.Row += yDelta;
            _functionBlock.Column += xDelta;
            foreach (var inputBranch in _inputBranches)
            {
                inputBranch.MoveTo(xDelta, yDelta);
            }

            foreach (var inputBranch in _outputBranches)
            {
                inputBranch.MoveTo(xDelta, yDelta);
            }
        }

        public virtual void ReplaceFacticeFunctionBlock()
        {
        }

        /// <summary>
        /// Adds a vertical branch to parallelize in parallel with input branches from <paramref name="inputMajorSubBranch"/> branch to the end of the element list.
        /// </summary>
        /// <param name="functionBlockBranch">The function block input branch.</param>
        /// <param name="inputMajorSubBranch">The input branch which must be parallelize with a vertical branch.</param>
        /// <param name="verticalOffset">The number of rows offset to apply</param>
        /// <returns></returns>
        public DecompositionOffset MoveMajorInputBranch(IFunctionBlockBranch functionBlockBranch, IFunctionBlockInputMajorSubBranch inputMajorSubBranch, int verticalOffset)
        {
            var widthAndHeightSnapshot = GetWidthAndHeightSnapshot();

            // Got the maximum input elbow level from the parallelized input to bottom
            int maxExpectedElbowLevel = 0;
            bool hasNoVoidInputBranchAfterFbb = true;
            // The scan starts at the affected pin itself. It stops at the first non-void branch
            // whose major sub-branch has no elbow yet, and takes that branch's expected level plus
            // one as the number of columns to add. If every later branch already has an elbow, no
            // columns are added.
            for (int branchIndex = functionBlockBranch.IndexInParent; branchIndex < _inputBranches.Count; branchIndex++)
            {
                var inputBranch = _inputBranches.ElementAt(branchIndex);

                if (inputBranch is IFunctionBlockInputVoidBranch)
                {
                    continue;
                }

                if (!inputBranch.MajorSubBranch.HasElbow)
                {
                    maxExpectedElbowLevel = inputBranch.MajorSubBranch.ExpectedElbowLevel + 1;
                    hasNoVoidInputBranchAfterFbb = false;
                    break;
                }
            }

            // The flag is false only when such a branch was found. In that case the block and all
            // output branches are pushed right by the same number of columns that each input
            // branch then gains, so the inputs still reach the block.
            if (!hasNoVoidInputBranchAfterFbb)
            {
                // Shift the function block.
                PushFunctionBlockAndOutputBranch(maxExpectedElbowLevel);

                // Add "horizontal" branches to keep the alignment between the inputs branch
                for (int inputBranchIndex = 0; inputBranchIndex < _inputBranches.Count; inputBranchIndex++)
                {
                    var inputBranch = _inputBranches.ElementAt(inputBranchIndex);
                    if (inputBranch is IFunctionBlockInputVoidBranch)
                    {
                        continue;
                    }

                    var firstBranch = inputBranch.MajorSubBranch;

                    // Departure of the branch: insert extra characters after the elbow in order to shift the increasing input elements
                    for (int i = 0; i < maxExpectedElbowLevel; i++)
                    {
                        // Branches above the affected pin widen in their top part. Branches at or
                        // below it widen in their top part only while the elbow is lower than
                        // expected, and otherwise widen below the elbow. Minor sub-branches follow
                        // passively so they stay attached.
                        if (inputBranchIndex < functionBlockBranch.IndexInParent)
                        {
                            if (firstBranch.HasElbow)
                            {
                                firstBranch.AddColumnInTopBranch();
                                foreach (var minor in inputBranch.MinorSubBranches)
                                {
                                    minor.ShiftHorizontalBranchPassiveAction();
                                }
                            }
                            else
                            {
                                firstBranch.AddColumnInNeutralBranch();
                            }
                        }
                        else
                        {
                            if (firstBranch.HasElbow)
                            {
                                if (firstBranch.ElbowLevel < firstBranch.ExpectedElbowLevel)
                                {
                                    firstBranch.AddColumnInTopBranch();
                                }
                                else
                                {
                                    firstBranch.AddColumnInBottomBranch();
                                }

                                foreach (var minor in inputBranch.MinorSubBranches)
                                {
                                    minor.ShiftHorizontalBranchPassiveAction();
                                }
                            }
                            else
                            {
                                firstBranch.AddColumnInNeutralBranch();
                            }
                        }
                    }
                }
            }

            // Allow the fb input branch from the entering connection point to parallelize with other input branches.
            for (int inputBranchIndex = functionBlockBranch.IndexInParent; inputBranchIndex < _inputBranches.Count; inputBranchIndex++)
            {
                var inputBranch = _inputBranches.ElementAt(inputBranchIndex);
                if (inputBranch is IFunctionBlockInputVoidBranch)
                {
                    continue;
                }

                // Parallelize the fb input branch.
                for (int i = 0; i < verticalOffset; i++)
                {
                    inputBranch.MajorSubBranch.ShiftVerticalBranchActiveAction();
                    foreach (var minor in inputBranch.MinorSubBranches)
                    {
                        minor.ShiftVerticalBranchPassiveAction();
                    }
                }
            }

            // Compute Function Block bounding box size modification from inputs and outputs modification
            var newWidthAndHeightSnapshot = GetWidthAndHeightSnapshot();
            return new DecompositionOffset
            {
                ColumnAdded = newWidthAndHeightSnapshot.Item1 - widthAndHeightSnapshot.Item1,
                RowAdded = newWidthAndHeightSnapshot.Item2 - widthAndHeightSnapshot.Item2
            };
        }

        /// <summary>
        /// Moves the minor input branch.
        /// </summary>
        /// <param name="functionBlockBranch">The function block branch where the operation occur.</param>
        /// <param name="inputMinorSubBranch">The input minor sub branch wich either move or appears.</param>
        /// <param name="verticalOffset">The vertical offset which must be apply.</param>
        /// <returns></returns>
        public DecompositionOffset MoveMinorInputBranch(IFunctionBlockBranch functionBlockBranch, IFunctionBlockInputMinorSubBranch inputMinorSubBranch, int verticalOffset)
        {
            var widthAndHeightSnapshot = GetWidthAndHeightSnapshot();

            // Got the maximum input elbow level from the parallelized input to bottom
            int maxExpectedElbowLevel = 0;
            bool hasNoVoidInputBranchAfterFbb = true;
            // Unlike the major case, this scan starts after the affected pin and adds no extra
            // column. The affected pin is then grouped with the branches above it, since the test
            // below uses <=.
            for (int branchIndex = functionBlockBranch.IndexInParent + 1; branchIndex < _inputBranches.Count; branchIndex++)
            {
                var inputBranch = _inputBranches.ElementAt(branchIndex);

                if (inputBranch is IFunctionBlockInputVoidBranch)
                {
                    continue;
                }

                if (!inputBranch.MajorSubBranch.HasElbow)
                {
                    maxExpectedElbowLevel = inputBranch.MajorSubBranch.ExpectedElbowLevel;
                    hasNoVoidInputBranchAfterFbb = false;
                    break;
                }
            }

            if (!hasNoVoidInputBranchAfterFbb)
            {
                // Shift the function block.
                PushFunctionBlockAndOutputBranch(maxExpectedElbowLevel);

                // Add "horizontal" branches to keep the alignment between the inputs branch
                for (int inputBranchIndex = 0; inputBranchIndex < _inputBranches.Count; inputBranchIndex++)
                {
                    var inputBranch = _inputBranches.ElementAt(inputBranchIndex);
                    if (inputBranch is IFunctionBlockInputVoidBranch)
                    {
                        continue;
                    }

                    var firstBranch = inputBranch.MajorSubBranch;

                    // Departure of the branch: insert extra characters after the elbow in order to shift the increasing input elements
                    for (int i = 0; i < maxExpectedElbowLevel; i++)
                    {
                        if (inputBranchIndex <= functionBlockBranch.IndexInParent)
                        {
                            if (firstBranch.HasElbow)
                            {
                                firstBranch.AddColumnInTopBranch();
                            }
                            else
                            {
                                firstBranch.AddColumnInNeutralBranch();
                            }
                        }
                        else
                        {
                            if (firstBranch.HasElbow)
                            {
                                if (firstBranch.ElbowLevel < firstBranch.ExpectedElbowLevel)
                                {
                                    firstBranch.AddColumnInTopBranch();
                                }
                                else
                                {
                                    firstBranch.AddColumnInBottomBranch();
                                }
                            }
                            else
                            {
                                firstBranch.AddColumnInNeutralBranch();
                            }
                        }
                    }
                }
            }

            // SubBranchIndex must be a valid position in the minor sub-branches of the pin at
            // IndexInParent. ElementAt throws otherwise.
            var minorSubBranches = _inputBranches.ElementAt(functionBlockBranch.IndexInParent).MinorSubBranches;

            var inputMinorSubBranchToMove = minorSubBranches.ElementAt(inputMinorSubBranch.SubBranchIndex);
            // Allow the fb input branch from the entering connection point to parallelize with other input branches.
            for (int i = 0; i < verticalOffset; i++)
            {
                // Parallelize the minor branch.
                inputMinorSubBranchToMove.ShiftVerticalBranchActiveAction();

                // A minor sub-branch after the moved one is shifted actively only if it connects
                // further right. Only the first sub-branch met at each connection column moves
                // actively, so branches that share one elbow are shifted once and the others
                // follow passively.
                List<int> updatedConnexionColumns = new List<int>();
                // In case of branches shares the same elbow connection
                for (int minorIndex = inputMinorSubBranch.SubBranchIndex + 1; minorIndex < minorSubBranches.Count; minorIndex++)
                {
                    var currentSubBranch = minorSubBranches.ElementAt(minorIndex);
                    if (currentSubBranch.ConnectionColumn > inputMinorSubBranchToMove.ConnectionColumn && !updatedConnexionColumns.Contains(currentSubBranch.ConnectionColumn))
                    {
                        currentSubBranch.ShiftVerticalBranchActiveAction();
                        updatedConnexionColumns.Add(currentSubBranch.ConnectionColumn);
                    }
                    else
                    {
                        currentSubBranch.ShiftVerticalBranchPassiveAction();
                    }
                }
            }

            for (int inputBranchIndex = functionBlockBranch.IndexInParent + 1; inputBranchIndex < _inputBranches.Count; inputBranchIndex++)
            {
                var inputBranch = _inputBranches.ElementAt(inputBranchIndex);
                if (inputBranch is IFunctionBlockInputVoidBranch)
                {
                    continue;
                }

                // Parallelize the fb input branch.
                for (int i = 0; i < verticalOffset; i++)
                {
                    inputBranch.MajorSubBranch.ShiftVerticalBranchActiveAction();
                    foreach (var minor in inputBranch.MinorSubBranches)
                    {
                        minor.ShiftVerticalBranchPassiveAction();
                    }
                }
            }

            // Compute Function Block bounding box size modification from inputs and outputs modification
            var newWidthAndHeightSnapshot = GetWidthAndHeightSnapshot();
            return new DecompositionOffset
            {
                ColumnAdded = newWidthAndHeightSnapshot.Item1 - widthAndHeightSnapshot.Item1,
                RowAdded = newWidthAndHeightSnapshot.Item2 - widthAndHeightSnapshot.Item2
            };
        }

        /// <summary>
        /// Adds the major output branch.
        /// </summary>
        /// <param name="functionBlockBranch">The function block branch which contains the given output branch.</param>
        /// <param name="outputMajorSubBranch">The output branch where the direct operation occurs.</param>
        /// <param name="verticalOffset">The number of row that must be add to the output.</param>
        /// <returns></returns>
        public DecompositionOffset MoveMajorOutputBranch(IFunctionBlockBranch functionBlockBranch, IFunctionBlockOutputMajorSubBranch outputMajorSubBranch, int verticalOffset)
        {
            var widthAndHeightSnapshot = GetWidthAndHeightSnapshot();

            // Got the maximum input elbow level from the parallelized input to bottom
            int maxExpectedElbowLevel = 0;
            bool hasNoVoidOutputBranchAfterFbb = true;
            for (int branchIndex = functionBlockBranch.IndexInParent; branchIndex < _outputBranches.Count; branchIndex++)
            {
                var branch = _outputBranches.ElementAt(branchIndex);
                if (branch is IFunctionBlockOutputVoidBranch)
                {
                    continue;
                }

                if (!branch.MajorSubBranch.HasElbow)
                {
                    maxExpectedElbowLevel = branch.MajorSubBranch.ExpectedElbowLevel + 1;
                    hasNoVoidOutputBranchAfterFbb = false;
                    break;
                }
            }

            // Run into every input below the function block input in order to move the blocks to the right
            if (!hasNoVoidOutputBranchAfterFbb)
            {
                // Add "horizontal" branches to keep the alignment between the output branch
                for (int outputBranchIndex = 0; outputBranchIndex < _outputBranches.Count; outputBranchIndex++)
                {
                    var branch = _outputBranches.ElementAt(outputBranchIndex);
                    if (branch is IFunctionBlockOutputVoidBranch)
                    {
                        continue;
                    }

                    var firstBranch = branch.MajorSubBranch;

                    // Departure of the branch: insert extra characters after the elbow in order to shift the increasing input elements
                    for (int i = 0; i < maxExpectedElbowLevel; i++)
                    {
                        if (outputBranchIndex < functionBlockBranch.IndexInParent)
                        {
                            if (firstBranch.HasElbow)
                            {
                                firstBranch.AddColumnInTopBranch();
                            }
                            else
                            {
                                firstBranch.AddColumnInNeutralBranch();
                            }
                        }
                        else
                        {
                            if (firstBranch.HasElbow)
                            {
                                if (firstBranch.ElbowLevel < firstBranch.ExpectedElbowLevel)
                                {
                                    firstBranch.AddColumnInTopBranch();
                                }
                                else
                                {
                                    firstBranch.AddColumnInBottomBranch();
                                }
                            }
                            else
                            {
                                firstBranch.AddColumnInNeutralBranch();

                            }
                        }

                        // Here the minor sub-branches shift on every added column whether or not
                        // the major sub-branch has an elbow. The input case shifts them only when
                        // it has one.
                        foreach (var minor in branch.MinorSubBranches)
                        {
                            minor.ShiftHorizontalBranchPassiveAction();
                        }
                    }
                }
            }

            // Run into every input below the function block input in order to move the blocks to the right
            for (int outputBranchIndex = functionBlockBranch.IndexInParent; outputBranchIndex < _outputBranches.Count; outputBranchIndex++)
            {
                var outputBranch = _outputBranches.ElementAt(outputBranchIndex);
                if (outputBranch is IFunctionBlockOutputVoidBranch)
                {
                    continue;
                }

                // move first ladder element into 'V' shape
                for (int i = 0; i < verticalOffset; i++)
                {
                    outputBranch.MajorSubBranch.ShiftVerticalBranchActiveAction();
                    foreach (var minor in outputBranch.MinorSubBranches)
                    {
                        minor.ShiftVerticalBranchPassiveAction();
                    }
                }
            }

            // Compute Function Block bounding box size modification from inputs and outputs modification
            var newWidthAndHeightSnapshot = GetWidthAndHeightSnapshot();
            return new DecompositionOffset
            {
                ColumnAdded = newWidthAndHeightSnapshot.Item1 - widthAndHeightSnapshot.Item1,
                RowAdded = newWidthAndHeightSnapshot.Item2 - widthAndHeightSnapshot.Item2
            };
        }

        /// <summary>
        /// Moves the minor output branch.
        /// </summary>
        /// <param name="functionBlockBranch">The function block branch where the operation occur.</param>
        /// <param name="outputMinorSubBranch">The outpuit minor sub branch wich either move or appears.</param>
        /// <param name="verticalOffset">The vertical offset which must be apply.</param>
        /// <returns></returns>
        public DecompositionOffset MoveMinorOutputBranch(IFunctionBlockBranch functionBlockBranch, IFunctionBlockOutputMinorSubBranch outputMinorSubBranch, int verticalOffset)
        {
            var widthAndHeightSnapshot = GetWidthAndHeightSnapshot();

            // Got the maximum input elbow level from the parallelized input to bottom
            int maxExpectedElbowLevel = 0;
            bool hasNoVoidInputBranchAfterFbb = true;
            // As in the minor input case, the scan starts after the affected output pin and uses
            // the expected level without +1.
            for (int branchIndex = functionBlockBranch.IndexInParent + 1; branchIndex < _outputBranches.Count; branchIndex++)
            {
                var outputBranch = _outputBranches.ElementAt(branchIndex);

                if (outputBranch is IFunctionBlockOutputVoidBranch)
                {
                    continue;
                }

                if (!outputBranch.MajorSubBranch.HasElbow)
                {
                    maxExpectedElbowLevel = outputBranch.MajorSubBranch.ExpectedElbowLevel;
                    hasNoVoidInputBranchAfterFbb = false;
                    break;
                }
            }

            // Run into every input below the function block input in order to move the blocks to the right
            if (!hasNoVoidInputBranchAfterFbb)
            {
                // Add "horizontal" branches to keep the alignment between the input branch
                for (int outputBranchIndex = 0; outputBranchIndex < _outputBranches.Count; outputBranchIndex++)
                {
                    var outputBranch = _outputBranches.ElementAt(outputBranchIndex);
                    if (outputBranch is IFunctionBlockOutputVoidBranch)
                    {
                        continue;
                    }

                    var firstBranch = outputBranch.MajorSubBranch;

                    // Departure of the branch: insert extra characters after the elbow in order to shift the increasing input elements
                    for (int i = 0; i < maxExpectedElbowLevel; i++)
                    {
                        if (outputBranchIndex <= functionBlockBranch.IndexInParent)
                        {
                            if (firstBranch.HasElbow)
                            {
                                firstBranch.AddColumnInTopBranch();
                            }
                            else
                            {
                                firstBranch.AddColumnInNeutralBranch();
                            }
                        }
                        else
                        {
                            if (firstBranch.HasElbow)
                            {
                                if (firstBranch.ElbowLevel < firstBranch.ExpectedElbowLevel)
                                {
                                    firstBranch.AddColumnInTopBranch();
                                }
                                else
                                {
                                    firstBranch.AddColumnInBottomBranch();
                                }
                            }
                            else
                            {
                                firstBranch.AddColumnInNeutralBranch();
                            }
                        }
                    }
                }
            }

            // SubBranchIndex must be a valid position in the minor sub-branches of the output pin
            // at IndexInParent.
            var minorSubBranches = _outputBranches.ElementAt(functionBlockBranch.IndexInParent).MinorSubBranches;

            var outputMinorSubBranchToMove = minorSubBranches.ElementAt(outputMinorSubBranch.SubBranchIndex);
            // Allow the fb input branch from the entering connection point to parallelize with other input branches.
            for (int i = 0; i < verticalOffset; i++)
            {
                // Parallelize the minor branch.
                outputMinorSubBranchToMove.ShiftVerticalBranchActiveAction();

                List<int> updatedConnexionColumns = new List<int>();
                // In case of branches shares the same elbow connection
                for (int minorIndex = outputMinorSubBranch.SubBranchIndex + 1; minorIndex < minorSubBranches.Count; minorIndex++)
                {
                    var currentSubBranch = minorSubBranches.ElementAt(minorIndex);
                    if (currentSubBranch.ConnectionColumn > outputMinorSubBranchToMove.ConnectionColumn && !updatedConnexionColumns.Contains(currentSubBranch.ConnectionColumn))
                    {
                        currentSubBranch.ShiftVerticalBranchActiveAction();
                        updatedConnexionColumns.Add(currentSubBranch.ConnectionColumn);
                    }
                    else
                    {
                        currentSubBranch.ShiftVerticalBranchPassiveAction();
                    }
                }
            }

            for (int inputBranchIndex = functionBlockBranch.IndexInParent + 1; inputBranchIndex < _outputBranches.Count; inputBranchIndex++)
            {
                var inputBranch = _outputBranches.ElementAt(inputBranchIndex);
                if (inputBranch is IFunctionBlockOutputVoidBranch)
                {
                    continue;
                }

                // Parallelize the fb input branch.
                for (int i = 0; i < verticalOffset; i++)
                {
                    inputBranch.MajorSubBranch.ShiftVerticalBranchActiveAction();
                    foreach (var minor in inputBranch.MinorSubBranches)
                    {
                        minor.ShiftVerticalBranchPassiveAction();
                    }
                }
            }

            // Compute Function Block bounding box size modification from inputs and outputs modification
            var newWidthAndHeightSnapshot = GetWidthAndHeightSnapshot();
            return new DecompositionOffset
            {
                ColumnAdded = newWidthAndHeightSnapshot.Item1 - widthAndHeightSnapshot.Item1,
                RowAdded = newWidthAndHeightSnapshot.Item2 - widthAndHeightSnapshot.Item2
            };
        }

        /// <summary>
        /// Adds the increasing input decomposition offset.
        /// </summary>
        /// <param name="columnAdded">The column added.</param>
        public void AddOutputColumns(int columnAdded)
        {
            foreach (var branch in _outputBranches)
            {
                branch.ExtendBranch(columnAdded);
            }
        }

        /// <summary>
        /// Adds the increasing branches in output fixed branch and junction branches.
        /// </summary>
        /// <param name="columnAdded">Columns added</param>
        public void ExtendOutputFixedBranch(int columnAdded)
        {
            foreach (var fixedBranch in _outputBranches.OfType<IFunctionBlockOutputFixedBranch>())
            {
                fixedBranch.ExtendBranch(columnAdded);
            }
        }

        /// <summary>
        /// Adds the increasing input decomposition offset.
        /// </summary>
        /// <param name="columnAdded">The column added.</param>
        public void AddInputColumns(int columnAdded)
        {
            // The block and outputs move first, and then each input branch is extended by the same
            // amount, so the inputs still end just before the block.
            PushFunctionBlockAndOutputBranch(columnAdded);

            foreach (var branch in _inputBranches)
            {
                branch.ExtendBranch(columnAdded);
            }
        }

        /// <summary>
        /// Indicates if the given column can be removed from the sheet model.
        /// </summary>
        /// <param name="columnNumber">The column member to test.</param>
        public virtual bool CanRemoveColumn(int columnNumber)
        {
            // Columns covered by the block, from Column to Column + Width - 1, are never
            // removable.
            if (_functionBlock.Column <= columnNumber && columnNumber <= _functionBlock.Column + _functionBlock.Width - 1)
            {
                return false;
            }

            // The column just before the block holds the input pin connections. It is never
            // removable while an input branch exists. With no input branches, All returns true and
            // only the output test applies.
            var lineNearFB = columnNumber == _functionBlock.Column - 1;
            return _inputBranches.All(i => !lineNearFB && i.CanRemoveColumn(columnNumber)) && _outputBranches.All(i => i.CanRemoveColumn(columnNumber));
        }

        /// <summary>
        /// Removes members from the given column number.
        /// </summary>
        /// <param name="columnNumber">The column to be removed.</param>
        public virtual void RemoveColumn(int columnNumber)
        {
            // Only a block lying strictly to the right of the removed column shifts left. The
            // caller is expected to have checked CanRemoveColumn first.
            if (_functionBlock.Column > columnNumber)
            {
                _functionBlock.Column -= 1;
            }

            foreach (var branch in _inputBranches)
            {
                branch.RemoveColumn(columnNumber);
            }

            foreach (var ouput in _outputBranches)
            {
                ouput.RemoveColumn(columnNumber);
            }
        }

        /// <summary>
        /// Indicates if the given row can be removed from the sheet model.
        /// </summary>
        /// <param name="rowNumber">The row member to test.</param>
        public virtual bool CanRemoveRow(int rowNumber)
        {
            // Rows covered by the block, from Row to Row + Height - 1, are never removable.
            if (_functionBlock.Row <= rowNumber && rowNumber <= _functionBlock.Row + _functionBlock.Height - 1)
            {
                return false;
            }

            return _inputBranches.All(i => i.CanRemoveRow(rowNumber)) && _outputBranches.All(i => i.CanRemoveRow(rowNumber));
        }

        /// <summary>
        /// Removes members from the given row number.
        /// </summary>
        /// <param name="rowNumber">The row to be removed.</param>
        public virtual void RemoveRow(int rowNumber)
        {
            // Only a block lying strictly below the removed row shifts up.
            if (_functionBlock.Row > rowNumber)
            {
                _functionBlock.Row -= 1;
            }

            foreach (var branch in _inputBranches)
            {
                branch.RemoveRow(rowNumber);
            }

            foreach (var output in _outputBranches)
            {
                output.RemoveRow(rowNumber);
            }
        }

        public bool Equals(IFunctionBlockDecomposition otherDecomposition)
        {
            // Equality is by the entity id of the function block only, so two decompositions built
            // around the same block compare equal whatever their branches hold. The argument is
            // cast to this concrete class, so another implementation of the interface, or null,
            // makes the comparison throw.
            return _functionBlock.EntityId.Id == ((FunctionBlockDecomposition)otherDecomposition)._functionBlock.EntityId.Id;
        }

        #endregion

        #region Private or internal methods

        /// <summary>
        /// Compute input and output branch expected elbow level according to the number of input fb ladder branch.
        /// </summary>
        private void SetInputAndOutputBranchExpectedElbowLevel()
        {
            for (int i = 0; i < _inputBranches.Count; i++)
            {
                var inp = _inputBranches.ElementAt(i);
                if (!(inp is IFunctionBlockInputVoidBranch))
                    inp.SetExpectingElbowLevel(_inputBranches.Count(inn => inn.IndexInParent > i && !(inn is IFunctionBlockInputVoidBranch)));
            }

            for (int i = 0; i < _outputBranches.Count; i++)
            {
                var outp = _outputBranches.ElementAt(i);
                if (!(outp is IFunctionBlockOutputVoidBranch))
                    outp.SetExpectingElbowLevel(_outputBranches.Count(inn => inn.IndexInParent > i && !(inn is IFunctionBlockOutputVoidBranch)));
            }
        }

        /// <summary>
        /// Pushes the function block and output branch.
        /// </summary>
        /// <param name="columnAdded">The column added.</param>
        private void PushFunctionBlockAndOutputBranch(int columnAdded)
        {
            // The outputs move by columns only, with no row change, so they stay aligned with the
            // block's pins.
            PushOutputBranches(columnAdded);
            _functionBlock.Column += columnAdded;
        }

        /// <summary>
        /// Pushes the output branches.
        /// </summary>
        /// <param name="columnAdded">The column added.</param>
        private void PushOutputBranches(int columnAdded)
        {
            foreach (var branch in _outputBranches)
            {
                branch.MoveTo(columnAdded, 0);
            }
        }

        /// <summary>
        /// Gets the width and height snapshot.
        /// </summary>
        private Tuple<int, int> GetWidthAndHeightSnapshot()
        {
            // Width and height are spans from the lowest to the highest column and row, not
            // counts: a single-cell layout gives (0, 0). The callers only use the difference of
            // two snapshots, so the missing +1 cancels out. The function block is always in the
            // list, so Min and Max never see an empty sequence.
            int origX = AllLadderViewModel.Select(l => l.Entity).Min(l => l.Column);
            int endX = AllLadderViewModel.Select(l => l.Entity).Max(l => l.Column);
            int origY = AllLadderViewModel.Select(l => l.Entity).Min(l => l.Row);
            int endY = AllLadderViewModel.Select(l => l.Entity).Max(l => l.Row);

            return new Tuple<int, int>(endX - origX, endY - origY);
        }

        #endregion
    }
}
