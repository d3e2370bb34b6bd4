/*
 * Lays out several function-block ladder decompositions as one ladder grid. Each decomposition is
 * treated as a node in a graph whose edges are temporary junction addresses shared between one
 * decomposition's outputs and another's inputs. ComputeTreeNode must run first: it links the
 * nodes, picks the first node, assigns horizontal and vertical levels and shifts each
 * decomposition into place by level, and the other public methods read the levels, _maxColumn and
 * _firstNode it sets. The later public methods each make one pass: aligning linked outputs and
 * inputs onto shared rows, filling gaps with link elements, drawing vertical hybrid links and
 * removing columns and rows no decomposition needs. Nodes and the public methods share the same
 * decomposition objects, so every move one step makes is seen by all later steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.TreeNode
{
    /// <summary>
    /// State is built by the constructor and ComputeTreeNode and then changed in place by each
    /// later public method; no method here resets the placed flags or the placed-node lists, so a
    /// second AlignBranches call finds every node it reached already marked and does nothing for
    /// them.
    /// </summary>
    public class MainTreeNode
    {
        #region Fields

        /// <summary>
        /// The same list object the caller passed in, not a copy; ConnectBranches,
        /// MergeParallelBranches and the Optimize methods iterate it directly, while the other
        /// methods reach the same decompositions through each node's FbDecomposition.
        /// </summary>
        private readonly List<IFunctionBlockDecomposition> _allDecompositions;
        /// <summary>
        /// One FunctionBlockTreeNode per decomposition, in the same order as _allDecompositions;
        /// InitializeFirstNode depends on that order because it takes the first node that
        /// qualifies.
        /// </summary>
        private readonly List<IFunctionBlockTreeNode> _allNodes;
        /// <summary>
        /// Nodes whose output branches AlignTreeNodeOutputBranches has handled, in the order
        /// handled; AlignBranches later runs input alignment on each of them.
        /// </summary>
        private readonly List<IFunctionBlockTreeNode> _rightNodesPlaced = new List<IFunctionBlockTreeNode>(); 
        /// <summary>
        /// Nodes whose input branches AlignTreeNodeInputBranches has handled; AlignBranches later
        /// runs output alignment on each of them.
        /// </summary>
        private readonly List<IFunctionBlockTreeNode> _leftNodesPlaced = new List<IFunctionBlockTreeNode>(); 
        /// <summary>
        /// Highest horizontal level found by FirstPlacement, not a ladder column index;
        /// FormatDecomposition loops levels 0 to this value, so it stays 0 until ComputeTreeNode
        /// has run.
        /// </summary>
        private int _maxColumn;
        private readonly MultiFbInternalObjects _multiFbInternalObjects;
        private readonly FunctionBlockIoConstraints _functionBlockIoConstraints;
        /// <summary>
        /// Node given horizontal and vertical level 0 by InitializeFirstNode; AlignBranches starts
        /// both alignment walks from it, so it is null until ComputeTreeNode runs.
        /// </summary>
        private IFunctionBlockTreeNode _firstNode;

        #endregion

        #region Constructor

        /// <summary>
        /// Only wraps each decomposition in its own tree node; no parent or child links, levels or
        /// positions exist until ComputeTreeNode runs.
        /// </summary>
        public MainTreeNode(List<IFunctionBlockDecomposition> allFbDecompositions, FunctionBlockIoConstraints functionBlockIoConstraints, MultiFbInternalObjects multiFbInternalObjects)
        {
            _allDecompositions = allFbDecompositions;
            _functionBlockIoConstraints = functionBlockIoConstraints;
            _multiFbInternalObjects = multiFbInternalObjects;

            _allNodes = new List<IFunctionBlockTreeNode>();
            foreach (var decomposition in _allDecompositions)
            {
                _allNodes.Add(new FunctionBlockTreeNode(decomposition));
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The order matters: links must exist before sorting and before the first-node search
        /// walks ChildrenNodes; constraints are applied after InitializeFirstNode so a constraint
        /// naming the same decomposition overrides its level 0,0; FirstPlacement reads the final
        /// levels to shift decompositions.
        /// </summary>
        public void ComputeTreeNode()
        {
            CreateMainTreeNode();
            ReorderChildren();

            InitializeFirstNode();

            ApplyConstraints();
            FirstPlacement();
        }

        /// <summary>
        /// For each horizontal level, finds the rightmost ladder column used by any element of any
        /// node at that level and hands that column to every node of the level through
        /// SetFinalElementsInColumn, so all nodes of one level end in the same column.
        /// </summary>
        public void FormatDecomposition()
        {
            for (int column = 0; column <= _maxColumn; column++)
            {
                var notPlacedNodesInColumn = _allNodes.Where(n => n.HorizontalLevel == column);
                // Levels with no node are skipped, which also keeps Max from running on an empty
                // sequence.
                if (notPlacedNodesInColumn.Any())
                {
                    // Column + Width - 1 is the last column an element occupies. Example: one node
                    // ending with an element at column 8 of width 1 and another with an element at
                    // column 6 of width 2 (last column 7) give 8 to both.
                    var maxColumnToRightInDecompositions = notPlacedNodesInColumn.SelectMany(n => n.FbDecomposition.AllLadderViewModel).Max(l => l.Column + l.Width - 1);

                    foreach (var node in notPlacedNodesInColumn)
                    {
                        node.SetFinalElementsInColumn(maxColumnToRightInDecompositions);
                    }
                }
            }
        }

        /// <summary>
        /// Input alignment from the first node walks upstream through parents and output alignment
        /// walks downstream through children, both only across temp junction links. Nodes reached
        /// in one direction are then aligned in the other direction by the loop, which repeats
        /// until every node has both flags set.
        /// </summary>
        public void AlignBranches()
        {
            AlignTreeNodeInputBranches(_firstNode);
            AlignTreeNodeOutputBranches(_firstNode);

            var numberOfIterationBeforeTimeout = 10; // Because sometimes this can create loops

            var shouldVerifyAgain = _allNodes.All(n => n.OutputBranchesPlaced && n.InputBranchesPlaced);
            while (!shouldVerifyAgain)
            {
                // The lists are copied with ToList because the alignment calls inside the loop add
                // nodes to both lists, and changing a List while a foreach enumerates it throws
                // InvalidOperationException.
                foreach (var node in _leftNodesPlaced.ToList())
                {
                    AlignTreeNodeOutputBranches(node);
                }

                foreach (var node in _rightNodesPlaced.ToList())
                {
                    AlignTreeNodeInputBranches(node);
                }

                shouldVerifyAgain = _allNodes.All(n => n.OutputBranchesPlaced && n.InputBranchesPlaced);

                numberOfIterationBeforeTimeout--;
                // After 10 passes the method returns even if some node still lacks a flag, for
                // example a node no walk reaches; such nodes keep the layout FirstPlacement gave
                // them.
                if (numberOfIterationBeforeTimeout == 0)
                    return;
            }
        }

        /// <summary>
        /// Connects every input branch and fixed output branch of each decomposition: fixed inputs
        /// and non-temp junction or hybrid main inputs are shifted to the left column, temp inputs
        /// are joined to their matching temp output through Connect, and fixed outputs are shifted
        /// to the rightmost column used anywhere.
        /// </summary>
        public void ConnectBranches()
        {
            // Left column that inputs not fed by another decomposition are moved to; it stays 0
            // for the whole call.
            var tempMemoryColumnWidth = 0;
            // Computed once, before any branch is moved, so every fixed output goes to that same
            // column. Example: elements ending at columns 9 and 11 (Column 10, Width 2) give 11.
            var maxColumn = _allDecompositions.SelectMany(d => d.AllLadderViewModel).Max(l => l.Column + l.Width - 1);

            foreach (var decomposition in _allDecompositions)
            {
                // Each input branch is tested against three interfaces with separate checks;
                // hybrid merge branches and any other input branch type match none of them and are
                // left as they are here.
                foreach (var inputBranch in decomposition.InputBranches)
                {
                    var fixedInputBranch = inputBranch as IFunctionBlockInputFixedBranch;
                    if (fixedInputBranch != null)
                    {
                        ConnectFixedInput(fixedInputBranch, tempMemoryColumnWidth);
                    }

                    var junctionInputBranch = inputBranch as IFunctionBlockInputJunctionBranch;
                    if (junctionInputBranch != null)
                    {
                        ConnectJunctionInput(junctionInputBranch, tempMemoryColumnWidth);
                    }

                    var hybridMainInputBranch = inputBranch as IFunctionBlockInputHybridMainBranch;
                    if (hybridMainInputBranch != null)
                    {
                        ConnectHybridMainInput(hybridMainInputBranch, tempMemoryColumnWidth);
                    }
                }

                // Only fixed output branches are handled here; temp junction outputs are completed
                // from the input side when Connect calls ConvertOutputJunction.
                foreach (var outputBranch in decomposition.OutputBranches)
                {
                    var fixedOutputBranch = outputBranch as IFunctionBlockOutputFixedBranch;
                    if (fixedOutputBranch != null)
                    {
                        ConnectFixedOutput(fixedOutputBranch, maxColumn);
                    }
                }
            }
        }

        public void ReplaceFacticeFunctionBlock()
        {
            foreach (var node in _allNodes)
            {
                // The replacement itself is done by each decomposition; this loop only visits
                // every node once.
                node.FbDecomposition.ReplaceFacticeFunctionBlock();
            }
        }

        /// <summary>
        /// For each entry of InternalConnectionAddresses, the key is the descriptor of one hybrid
        /// main node and the value holds the descriptors of the hybrid merge nodes to join with it.
        /// The matching branches are looked up among every decomposition's input branches and
        /// LinkItemsEachOther draws the vertical link between them.
        /// </summary>
        public void MergeParallelBranches()
        {
            foreach (var nodeDescriptors in _multiFbInternalObjects.InternalConnectionAddresses)
            {
                var mainNodeDescriptor = nodeDescriptors.Key;
                var mergeNodeDescriptors = nodeDescriptors.Value;

                // Both queries are lazy: they are evaluated by Count, again by First, and
                // mergeNodes once more inside LinkItemsEachOther, so they must see the same
                // branches each time.
                var mainNodes = from fb in _allDecompositions.SelectMany(fb => fb.InputBranches).OfType<IFunctionBlockInputHybridMainBranch>() where fb.MainNode.Entity.Descriptor == mainNodeDescriptor select fb;
                var mergeNodes = from fb in _allDecompositions.SelectMany(fb => fb.InputBranches).OfType<IFunctionBlockInputHybridMergeBranch>() where mergeNodeDescriptors.Contains(fb.MergeNode.Entity.Descriptor) select fb;

                // Requires exactly one main branch and exactly one merge branch per listed
                // descriptor. Example: key A with value {B, C} needs one main branch for A and two
                // merge branches; finding no main, two mains, or a third merge branch carrying B
                // throws InvalidOperationException.
                if (mainNodes.Count() != 1 || mergeNodes.Count() != mergeNodeDescriptors.Count)
                    throw new InvalidOperationException();

                var mainNode = mainNodes.First();

                LinkItemsEachOther(mainNode, mergeNodes);
            }
        }

        /// <summary>
        /// Removes, one at a time, each column that every decomposition reports it can remove, then
        /// widens fixed output branches so the ladder reaches lastColumnAllowed.
        /// </summary>
        public void OptimizeLadderWidth(int lastColumnAllowed)
        {
            var ladderOptimized = false;
            var columnToDeleteEnd = 0;
            while (!ladderOptimized)
            {
                var columnCanBeRemovedForAllDecompositions = false;

                // Recomputed on every pass because removing a column changes the layout.
                var maxColumn = _allDecompositions.SelectMany(d => d.AllLadderViewModel).Max(l => l.Column + l.Width - 1);
                int i;
                // The search resumes at the index just removed instead of 0, so columns left of it
                // are not tested again.
                for(i = columnToDeleteEnd; i <= maxColumn; i++)
                {
                    // The lambda captures i, but All runs at once, so each test uses the current
                    // value of i.
                    if (_allDecompositions.All(d => d.CanRemoveColumn(i)))
                    {
                        columnCanBeRemovedForAllDecompositions = true;
                        break;
                    }
                }
                if (columnCanBeRemovedForAllDecompositions)
                {
                    foreach (var decomposition in _allDecompositions)
                    {
                        // A column is removed from all decompositions or from none, which keeps
                        // their columns lined up with each other.
                        decomposition.RemoveColumn(i);
                    }
                    columnToDeleteEnd = i;
                }
                else
                {
                    // Stops when no column from columnToDeleteEnd up to the rightmost used column
                    // passes for every decomposition.
                    ladderOptimized = true;
                }
            }

            // Link the last output branch if possible
            var maxColumnToTheRight = _allDecompositions.SelectMany(d => d.AllLadderViewModel).Max(l => l.Column + l.Width - 1);
            // Example: if the rightmost used column is 7 after removal and lastColumnAllowed is
            // 10, every node's fixed output branch is extended by 3; nothing happens when the
            // ladder already reaches or passes lastColumnAllowed.
            if (maxColumnToTheRight < lastColumnAllowed)
            {
                foreach (var node in _allNodes)
                {
                    node.FbDecomposition.ExtendOutputFixedBranch(lastColumnAllowed - maxColumnToTheRight);
                }
            }
        }

        /// <summary>
        /// Same removal loop as OptimizeLadderWidth, applied to rows; the upper bound is the
        /// highest Row of any element, not Row + Height - 1, and no extension step follows.
        /// </summary>
        public void OptimizeLadderHeight()
        {
            var ladderOptimized = false;
            var rowToDeleteEnd = 0;
            while (!ladderOptimized)
            {
                var rowCanBeRemovedForAllDecompositions = false;

                var maxRow = _allDecompositions.SelectMany(d => d.AllLadderViewModel).Max(l => l.Row);
                int i;
                for (i = rowToDeleteEnd; i <= maxRow; i++)
                {
                    // A row is removed only when every decomposition reports CanRemoveRow for it,
                    // so all decompositions lose the same row together.
                    if (_allDecompositions.All(d => d.CanRemoveRow(i)))
                    {
                        rowCanBeRemovedForAllDecompositions = true;
                        break;
                    }
                }
                if (rowCanBeRemovedForAllDecompositions)
                {
                    foreach (var decomposition in _allDecompositions)
                    {
                        decomposition.RemoveRow(i);
                    }
                    // Searching resumes at the removed index, so rows above it are not tested
                    // again.
                    rowToDeleteEnd = i;
                }
                else
                {
                    ladderOptimized = true;
                }
            }
        }

        #endregion

        #region Private methods

        private void AddChild(IFunctionBlockTreeNode parent, IFunctionBlockTreeNode child)
        {
            // Registers the child on the parent only; the matching parent link comes from
            // AddParent, called separately.
            parent.AddChild(child);
        }

        /// <summary>
        /// Registers parent on child only; note the argument order, parent first, even though the
        /// call is made on the child.
        /// </summary>
        private void AddParent(IFunctionBlockTreeNode parent, IFunctionBlockTreeNode child)
        {
            child.AddParent(parent);
        }

        #region Configuration methods

        /// <summary>
        /// Builds the node links from matching descriptors. From the input side, each junction,
        /// hybrid main or hybrid merge input whose descriptor is in TempAddresses makes every other
        /// node with a junction output of that descriptor a parent. From the output side, each
        /// junction output makes every other node with a junction, hybrid main or hybrid merge
        /// input of that descriptor a child, without a TempAddresses check. A node is never linked
        /// to itself, and each matching pair makes its own call, so two nodes can be linked more
        /// than once.
        /// </summary>
        private void CreateMainTreeNode()
        {
            foreach (var node in _allNodes.ToList())
            {
                foreach (var inputBranch in node.FbDecomposition.InputBranches)
                {
                    var junctionInputBranch = inputBranch as IFunctionBlockInputJunctionBranch;

                    if (junctionInputBranch != null)
                    {
                        foreach (var input in junctionInputBranch.Inputs)
                        {
                            var inputId = input.Entity.Descriptor;

                            // Inputs whose descriptor is not in TempAddresses get no parent from
                            // this side.
                            if (_multiFbInternalObjects.TempAddresses.Contains(inputId))
                            {
                                // Equals excludes the node itself, so a decomposition whose own
                                // output feeds its own input gets no self link.
                                foreach (var parentNode in _allNodes.Where(n => !n.Equals(node)))
                                {
                                    foreach (var outputBranch in parentNode.FbDecomposition.OutputBranches)
                                    {
                                        var junctionOutputBranch = outputBranch as IFunctionBlockOutputJunctionBranch;
                                        if (junctionOutputBranch != null)
                                        {
                                            foreach (var outputH in junctionOutputBranch.Outputs)
                                            {
                                                var outputId = outputH.Entity.Descriptor;
                                                if (inputId == outputId)
                                                {
                                                    AddParent(parentNode, node);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    var hybridInputBranch = inputBranch as IFunctionBlockInputHybridMainBranch;
                    if (hybridInputBranch != null)
                    {
                        foreach (var input in hybridInputBranch.Inputs)
                        {
                            var inputId = input.Entity.Descriptor;

                            if (_multiFbInternalObjects.TempAddresses.Contains(inputId))
                            {
                                foreach (var parentNode in _allNodes.Where(n => !n.Equals(node)))
                                {
                                    foreach (var outputBranch in parentNode.FbDecomposition.OutputBranches)
                                    {
                                        var junctionOutputBranch = outputBranch as IFunctionBlockOutputJunctionBranch;
                                        if (junctionOutputBranch != null)
                                        {
                                            foreach (var outputH in junctionOutputBranch.Outputs)
                                            {
                                                var outputId = outputH.Entity.Descriptor;
                                                if (inputId == outputId)
                                                {
                                                    AddParent(parentNode, node);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    var hybridMergeBranch = inputBranch as IFunctionBlockInputHybridMergeBranch;
                    if (hybridMergeBranch != null)
                    {
                        foreach (var input in hybridMergeBranch.Inputs)
                        {
                            var inputId = input.Entity.Descriptor;

                            if (_multiFbInternalObjects.TempAddresses.Contains(inputId))
                            {
                                foreach (var parentNode in _allNodes.Where(n => !n.Equals(node)))
                                {
                                    foreach (var outputBranch in parentNode.FbDecomposition.OutputBranches)
                                    {
                                        var junctionOutputBranch = outputBranch as IFunctionBlockOutputJunctionBranch;
                                        if (junctionOutputBranch != null)
                                        {
                                            foreach (var outputH in junctionOutputBranch.Outputs)
                                            {
                                                var outputId = outputH.Entity.Descriptor;
                                                if (inputId == outputId)
                                                {
                                                    AddParent(parentNode, node);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Every output of a junction output branch is matched here, whether or not its
                // descriptor is in TempAddresses.
                foreach (var outputBranch in node.FbDecomposition.OutputBranches)
                {
                    var junctionOutputBranch = outputBranch as IFunctionBlockOutputJunctionBranch;

                    if (junctionOutputBranch != null)
                    {
                        foreach (var output in outputBranch.Outputs)
                        {
                            var outputId = output.Entity.Descriptor;

                            // All three input branch kinds are checked on each candidate child,
                            // mirroring the input-side checks above.
                            foreach (var childrenNode in _allNodes.Where(n => !n.Equals(node)))
                            {
                                foreach (var inputBranch in childrenNode.FbDecomposition.InputBranches)
                                {
                                    var junctionInputBranch = inputBranch as IFunctionBlockInputJunctionBranch;
                                    if (junctionInputBranch != null)
                                    {
                                        foreach (var inputH in junctionInputBranch.Inputs)
                                        {
                                            var inputId = inputH.Entity.Descriptor;
                                            if (outputId == inputId)
                                            {
                                                AddChild(node, childrenNode);
                                            }
                                        }
                                    }

                                    var hybridInputBranch = inputBranch as IFunctionBlockInputHybridMainBranch;
                                    if (hybridInputBranch != null)
                                    {
                                        foreach (var inputH in hybridInputBranch.Inputs)
                                        {
                                            var inputId = inputH.Entity.Descriptor;
                                            if (outputId == inputId)
                                            {
                                                AddChild(node, childrenNode);
                                            }
                                        }
                                    }

                                    var hybridMergeBranch = inputBranch as IFunctionBlockInputHybridMergeBranch;
                                    if (hybridMergeBranch != null)
                                    {
                                        foreach (var inputH in hybridMergeBranch.Inputs)
                                        {
                                            var inputId = inputH.Entity.Descriptor;
                                            if (outputId == inputId)
                                            {
                                                AddChild(node, childrenNode);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        private void ReorderChildren()
        {
            // Sorting happens only when at least one constraint exists; without constraints
            // parents and children keep the order CreateMainTreeNode added them in.
            if (_functionBlockIoConstraints.AnyConstraints)
            {
                // Reorder children and parent lists
                foreach (var node in _allNodes)
                {
                    node.SortParentsAndChildren(_functionBlockIoConstraints);
                }
            }
        }

        private void InitializeFirstNode()
        {
            // Picks the first node, in _allNodes order, whose input branches are all void (a node
            // with no input branches also passes, since All is true on an empty sequence) or that
            // has at least one fixed input branch. First throws InvalidOperationException when no
            // node qualifies.
            var node = _allNodes.First(n => n.FbDecomposition.InputBranches.All(i => i is IFunctionBlockInputVoidBranch) || n.FbDecomposition.InputBranches.Any(i => i is IFunctionBlockInputFixedBranch));

            // The start can move down from the node found above to a child, so the node given
            // level 0,0 may not be the one picked by the query.
            _firstNode = FindFirstRungBeginingChildNode(node);
            _firstNode.SetHorizontalLevel(0);
            _firstNode.SetVerticalLevel(0);
        }

        /// <summary>
        /// Descends through children, in ChildrenNodes order, to the first one whose inputs make it
        /// a new start, and returns the current node when no child does. A child is descended into
        /// if it has a fixed input branch, or a junction or hybrid main input branch whose first
        /// input is not a temp junction. If that first input is a temp junction, or a hybrid merge
        /// branch is met, the rest of that child's branches are skipped and the next child is
        /// tried.
        /// </summary>
        private IFunctionBlockTreeNode FindFirstRungBeginingChildNode(IFunctionBlockTreeNode currentNode)
        {
            foreach (var childNode in currentNode.ChildrenNodes)
            {
                foreach (var inputBranch in childNode.FbDecomposition.InputBranches)
                {
                    var fixedInputBranch = inputBranch as IFunctionBlockInputFixedBranch;
                    // Branches are examined in order, so a fixed branch listed before any other
                    // branch of the child decides at once.
                    if (fixedInputBranch != null)
                        return FindFirstRungBeginingChildNode(childNode);

                    var junctionInputBranch = inputBranch as IFunctionBlockInputJunctionBranch;
                    if (junctionInputBranch != null)
                    {
                        // A junction branch whose inputs are all temp junctions, or that has no
                        // inputs, is passed over and the child's next input branch is examined.
                        if (!junctionInputBranch.Inputs.All(i => i.IsTempJunction))
                        {
                            var hasInternalInput = false;
                            // Only the first input decides. Example: inputs [temp, non-temp] set
                            // the flag on the first pass and the child is skipped; inputs
                            // [non-temp, temp] return on the first pass and the search descends
                            // into the child.
                            foreach (var input in junctionInputBranch.Inputs)
                            {
                                if (input.IsTempJunction)
                                {
                                    hasInternalInput = true;
                                    break;
                                }

                                return FindFirstRungBeginingChildNode(childNode);
                            }
                            // This break leaves the foreach over the child's input branches, so
                            // the next child is tried.
                            if (hasInternalInput)
                                break;
                        }
                    }

                    var hybridInputBranch = inputBranch as IFunctionBlockInputHybridMainBranch;
                    if (hybridInputBranch != null)
                    {
                        var hasInternalInput = false;
                        // Unlike the junction case there is no all-temp check: a hybrid main
                        // branch with a temp first input skips the child, and one with no inputs
                        // lets the next input branch be examined.
                        foreach (var input in hybridInputBranch.Inputs)
                        {
                            if (input.IsTempJunction)
                            {
                                hasInternalInput = true;
                                break;
                            }

                            return FindFirstRungBeginingChildNode(childNode);
                        }
                        if (hasInternalInput)
                            break;
                    }

                    var hybridMergeInputBranch = inputBranch as IFunctionBlockInputHybridMergeBranch;
                    if (hybridMergeInputBranch != null)
                    {
                        // A hybrid merge branch ends the examination of this child.
                        break;
                    }
                }
            }

            return currentNode;
        }

        private void ApplyConstraints()
        {
            // Runs after InitializeFirstNode, so a constraint can move the first node off level
            // 0,0; with several constraints for one decomposition, the last one wins.
            foreach (var constraint in _functionBlockIoConstraints.FunctionBlockIoConstraintss)
            {
                // First throws InvalidOperationException if no decomposition has the constraint's
                // DecompositionNumber.
                var node = _allNodes.First(d => d.FbDecomposition.DecompositionNumber == constraint.DecompositionNumber);
                node.SetHorizontalLevel(constraint.HorizontalLevel);
                node.SetVerticalLevel(constraint.VerticalLevel);
            }
        }
        #endregion

        #region Replacement methods

        /// <summary>
        /// Shifts nodes by horizontal level and then by vertical level, so that each level starts
        /// just after everything at lower levels. Level 0 is not moved in either pass, and a node
        /// is shifted in both passes when both its levels are above 0.
        /// </summary>
        private void FirstPlacement()
        {
            var maxHLevel = _allNodes.Max(n => n.HorizontalLevel);
            // Kept for FormatDecomposition, which walks the same range of levels.
            _maxColumn = maxHLevel;
            for (var i = 1; i <= maxHLevel; i++)
            {
                // Levels are handled in increasing order, so all lower levels already have their
                // final columns when a level reads them.
                var notPlacedNodesOfColumn = from n in _allNodes where n.HorizontalLevel == i orderby n.VerticalLevel select n;
                foreach (var nodeInSameColumn in notPlacedNodesOfColumn)
                {
                    var currentHorizontalLevel = nodeInSameColumn.HorizontalLevel;

                    var column = 0;
                    if (currentHorizontalLevel != 0)
                    {
                        // The query is evaluated inside the loop, after earlier levels have moved;
                        // nodes of the same level are excluded, so every node of one level is
                        // shifted by the same amount.
                        var previousNodesPlacedMaxValueOfColumn = from n in _allNodes where n.HorizontalLevel < currentHorizontalLevel select n.FbDecomposition;
                        // Column + Width is the first column after an element. Example: if the
                        // furthest-right element of lower levels sits at column 4 with width 3, it
                        // ends at column 6 and nodes at the current level are shifted by 7.
                        if (previousNodesPlacedMaxValueOfColumn.Any())
                            column += previousNodesPlacedMaxValueOfColumn.SelectMany(fb => fb.AllLadderViewModel).Max(l => l.Column + l.Width);
                    }

                    // Only the column is given here; the row pass below handles vertical
                    // placement.
                    nodeInSameColumn.MoveTo(column, 0);
                }
            }

            var maxVLevel = _allNodes.Max(n => n.VerticalLevel);
            for (var i = 1; i <= maxVLevel; i++)
            {
                // Vertical levels are handled in increasing order for the same reason as the
                // columns above.
                var notPlacedNodesOfRow = from n in _allNodes where n.VerticalLevel == i orderby n.HorizontalLevel select n;
                foreach (var nodeInSameRow in notPlacedNodesOfRow)
                {
                    var currentVerticalLevel = nodeInSameRow.VerticalLevel;

                    var row = 0;
                    if (currentVerticalLevel != 0)
                    {
                        var previousNodesPlacedMaxValueOfRow = from n in _allNodes where n.VerticalLevel < currentVerticalLevel select n.FbDecomposition;
                        // Row + Height gives the first row below an element: an element at row 2
                        // with height 2 makes the current vertical level shift by 4.
                        if (previousNodesPlacedMaxValueOfRow.Any())
                            row += previousNodesPlacedMaxValueOfRow.SelectMany(fb => fb.AllLadderViewModel).Max(l => l.Row + l.Height);
                    }

                    nodeInSameRow.MoveTo(0, row);
                }
            }
        }
        #endregion

        #region Previous methods

        /// <summary>
        /// Draws the vertical hybrid link from the main node's row down to the lowest merge node's
        /// row, choosing for each row which branch receives the elements. Example: main at row 2
        /// column 5, merges at row 3 column 5 and row 5 column 7: row 2 gets HybridEmptyNode1, row
        /// 3 HybridEmptyNode2 without InputConnection, row 4 a LinkedNode at column 5 added to row
        /// 3's branch, and row 5 a filled hybrid node at column 5, a LinkedNode at column 6 and its
        /// node set to MergeNode.
        /// </summary>
        private void LinkItemsEachOther(IFunctionBlockInputHybridMainBranch mainBranch, IEnumerable<IFunctionBlockInputHybridMergeBranch> mergeBranches)
        {
            var mainNodeRow = mainBranch.MainNode.Row;
            var mergeNodesRow = from m in mergeBranches select m.MergeNode.Row;

            // nodesRow is a lazy concatenation, evaluated again by each Contains call in the loop.
            var nodesRow = mergeNodesRow.Concat(new List<int>(){mainNodeRow});
            // Rows run downward from the main node's row, so a merge node above that row is never
            // reached by the loop.
            var minRowToConnect = mainNodeRow;
            // The lowest row is taken from the merge nodes only; an empty merge set makes Max
            // throw InvalidOperationException.
            var maxRowToConnect = mergeNodesRow.Max();
            var currentRowHybridBranch = (IFunctionBlockInputHybridBranch) null;
            var mainBranchColumn = mainBranch.MainNode.Column;
            // lastColumnToUse is the main node's column and never changes, so every vertical
            // segment is drawn in that column.
            var lastColumnToUse = mainBranchColumn;

            for (var i = minRowToConnect; i <= maxRowToConnect; i++)
            {
                if (nodesRow.Contains(i))
                {
                    if (i == minRowToConnect)
                    {
                        currentRowHybridBranch = mainBranch;
                        mainBranchColumn = mainBranch.MainNode.Column;
                    }
                    else
                    {
                        // If two merge nodes share a row, only the first one found gets elements.
                        var mergeBranch = mergeBranches.First(b => b.MergeNode.Row == i);
                        currentRowHybridBranch = mergeBranch;
                        mainBranchColumn = mergeBranch.MergeNode.Column;
                    }

                    Connections connectionType;
                    // The first row opens the link, the last row closes it, and rows in between
                    // continue it.
                    if (i == minRowToConnect)
                    {
                        connectionType = Connections.HybridEmptyNode1;
                    }
                    else if (i == maxRowToConnect)
                    {
                        connectionType = Connections.HybridEmptyNode3;
                    }
                    else
                    {
                        connectionType = Connections.HybridEmptyNode2;
                    }

                    // A node already in the link column has only its type changed; a merge node
                    // left of the link column matches neither case and gets no element.
                    if (mainBranchColumn == lastColumnToUse)
                    {
                        var node = currentRowHybridBranch.UpdateNodeType(connectionType);
                        if (i != minRowToConnect)
                        {
                            // Rows below the main node have InputConnection cleared from the
                            // updated node; the main node's row keeps it.
                            node.ChosenConnection &= ~Connections.InputConnection;
                        }
                    }
                    else if (mainBranchColumn > lastColumnToUse)
                    {
                        // Fills the columns from the link column to the node: the link column gets
                        // a filled hybrid node with an output connection, columns between get link
                        // nodes, and the node itself becomes a MergeNode.
                        for (var k = lastColumnToUse; k <= mainBranchColumn; k++)
                        {
                            if (k == lastColumnToUse)
                            {
                                var hybridElement = new LadderEntity()
                                {
                                    ChosenConnection = connectionType | Connections.OutputConnection,
                                    ElementType = ProgramElementTypes.HybridNodeEmptyFilled,
                                    ElementName = ProgramElementTypes.HybridNodeEmptyFilled.ToString(),
                                    Row = i,
                                    Column = k
                                };
                                currentRowHybridBranch.AddConnections(hybridElement);
                            }
                            else if (k == mainBranchColumn)
                            {
                                currentRowHybridBranch.UpdateNodeType(Connections.MergeNode);
                            }
                            else
                            {
                                var hybridElement = new LadderEntity()
                                {
                                    ChosenConnection = Connections.MergeNode,
                                    ElementType = ProgramElementTypes.LinkedNode,
                                    ElementName = ProgramElementTypes.LinkedNode.ToString(),
                                    Row = i,
                                    Column = k
                                };
                                currentRowHybridBranch.AddConnections(hybridElement);
                            }
                        }
                    }
                }
                else
                {
                    // Rows with no main or merge node get a pass-through link element in the link
                    // column; currentRowHybridBranch is still the branch of the nearest node row
                    // above, which always exists because the loop starts at the main node's row.
                    var hybridElement = new LadderEntity()
                    {
                        ChosenConnection = Connections.HybridEmptyNode2,
                        ElementType = ProgramElementTypes.LinkedNode,
                        ElementName = ProgramElementTypes.LinkedNode.ToString(),
                        Row = i,
                        Column = lastColumnToUse
                    };
                    currentRowHybridBranch.AddConnections(hybridElement);
                }
            }
        }

        /// <summary>
        /// Marks the node before iterating so a path back to it returns at once. Fixed output
        /// sub-branches get a clear path to the right through CreateSpaceForFixedOutput. For each
        /// temp junction output sub-branch, every child input sub-branch with the same descriptor
        /// is aligned with it and the child's outputs are then handled recursively; a hybrid merge
        /// match only recurses. Non-temp junction outputs are not touched here.
        /// </summary>
        private void AlignTreeNodeOutputBranches(IFunctionBlockTreeNode functionBlockTreeNode)
        {
            if (functionBlockTreeNode.OutputBranchesPlaced)
                return;

            functionBlockTreeNode.OutputBranchesPlaced = true;
            // Recording the node here lets AlignBranches later run input alignment on it.
            _rightNodesPlaced.Add(functionBlockTreeNode);

            foreach (var outputBranch in functionBlockTreeNode.FbDecomposition.OutputBranches)
            {
                var fixedOutputBranch = outputBranch as IFunctionBlockOutputFixedBranch;
                var junctionOutputBranch = outputBranch as IFunctionBlockOutputJunctionBranch;

                if (fixedOutputBranch != null)
                {
                    foreach (var outputSubBranch in fixedOutputBranch.AllSubBranches)
                    {
                        CreateSpaceForFixedOutput(functionBlockTreeNode, outputBranch, outputSubBranch);
                    }
                }

                if (junctionOutputBranch != null)
                {
                    foreach (var outputSubBranch in junctionOutputBranch.AllSubBranches)
                    {
                        // Only temp outputs have a partner input in another decomposition to line
                        // up with.
                        if (outputSubBranch.MainOutput.IsTempJunction)
                        {
                            foreach (var nextNode in functionBlockTreeNode.ChildrenNodes)
                            {
                                foreach (var inputBranch in nextNode.FbDecomposition.InputBranches)
                                {
                                    var junctionInputBranch = inputBranch as IFunctionBlockInputJunctionBranch;
                                    if (junctionInputBranch != null)
                                    {
                                        foreach (var junctionInputSubBranch in junctionInputBranch.AllSubBranches)
                                        {
                                            if (junctionInputSubBranch.MainInput.Entity.Descriptor == outputSubBranch.MainOutput.Entity.Descriptor)
                                            {
                                                AlignTempMemories(functionBlockTreeNode, outputBranch, outputSubBranch, nextNode, inputBranch, junctionInputSubBranch);

                                                // Recursion goes downstream only, so this walk never
                                                // sets InputBranchesPlaced; AlignBranches covers the
                                                // other direction.
                                                AlignTreeNodeOutputBranches(nextNode);
                                            }

                                        }

                                    }

                                    var hybridInputBranch = inputBranch as IFunctionBlockInputHybridMainBranch;
                                    if (hybridInputBranch != null)
                                    {
                                        foreach (var junctionInputSubBranch in hybridInputBranch.AllSubBranches)
                                        {
                                            if (junctionInputSubBranch.MainInput.Entity.Descriptor == outputSubBranch.MainOutput.Entity.Descriptor)
                                            {
                                                AlignTempMemories(functionBlockTreeNode, outputBranch, outputSubBranch, nextNode, inputBranch, junctionInputSubBranch);

                                                AlignTreeNodeOutputBranches(nextNode);
                                            }

                                        }

                                    }

                                    var hybridMergeInputBranch = inputBranch as IFunctionBlockInputHybridMergeBranch;
                                    if (hybridMergeInputBranch != null)
                                    {
                                        foreach (var junctionInputSubBranch in hybridMergeInputBranch.AllSubBranches)
                                        {
                                            if (junctionInputSubBranch.MainInput.Entity.Descriptor == outputSubBranch.MainOutput.Entity.Descriptor)
                                            {
                                                // Hybrid merge inputs are not row-aligned here;
                                                // their vertical link is drawn later by
                                                // MergeParallelBranches.
                                                AlignTreeNodeOutputBranches(nextNode);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of AlignTreeNodeOutputBranches going upstream: fixed inputs and non-temp junction
        /// or hybrid main inputs get a clear path from the left through CreateSpaceForFixedInput;
        /// temp ones are aligned with the matching junction output of a parent, whose inputs are
        /// then handled recursively. A temp hybrid merge input only recurses into the parent, and a
        /// non-temp one is not touched.
        /// </summary>
        private void AlignTreeNodeInputBranches(IFunctionBlockTreeNode functionBlockTreeNode)
        {
            if (functionBlockTreeNode.InputBranchesPlaced)
                return;

            functionBlockTreeNode.InputBranchesPlaced = true;
            // Recording the node here lets AlignBranches later run output alignment on it.
            _leftNodesPlaced.Add(functionBlockTreeNode);

            foreach (var inputBranch in functionBlockTreeNode.FbDecomposition.InputBranches)
            {
                var fixedInputBranch = inputBranch as IFunctionBlockInputFixedBranch;
                var junctionInputBranch = inputBranch as IFunctionBlockInputJunctionBranch;

                if (fixedInputBranch != null)
                {
                    foreach (var inputSubBranch in fixedInputBranch.AllSubBranches)
                    {
                        CreateSpaceForFixedInput(functionBlockTreeNode, inputBranch, inputSubBranch);
                    }
                }

                if (junctionInputBranch != null)
                {
                    foreach (var inputSubBranch in junctionInputBranch.AllSubBranches)
                    {
                        if (inputSubBranch.MainInput.IsTempJunction)
                        {
                            foreach (var previousNode in functionBlockTreeNode.ParentNodes)
                            {
                                foreach (var outputBranch in previousNode.FbDecomposition.OutputBranches)
                                {
                                    var junctionOutputBranch = outputBranch as IFunctionBlockOutputJunctionBranch;
                                    if (junctionOutputBranch != null)
                                    {
                                        foreach (var outputSubBranch in junctionOutputBranch.AllSubBranches)
                                        {
                                            if (inputSubBranch.MainInput.Entity.Descriptor == outputSubBranch.MainOutput.Entity.Descriptor)
                                            {
                                                AlignTempMemories(previousNode, outputBranch, outputSubBranch, functionBlockTreeNode, inputBranch, inputSubBranch);
                                                // Recursion goes upstream only, so this walk never
                                                // sets OutputBranchesPlaced on the parent.
                                                AlignTreeNodeInputBranches(previousNode); 
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A junction input not fed by another decomposition needs the same
                            // clear path from the left as a fixed input.
                            CreateSpaceForFixedInput(functionBlockTreeNode, inputBranch, inputSubBranch);
                        }
                    }
                }
                var hybridInputBranch = inputBranch as IFunctionBlockInputHybridMainBranch;
                if (hybridInputBranch != null)
                {
                    foreach (var inputSubBranch in hybridInputBranch.AllSubBranches)
                    {
                        if (inputSubBranch.MainInput.IsTempJunction)
                        {
                            foreach (var previousNode in functionBlockTreeNode.ParentNodes)
                            {
                                foreach (var outputBranch in previousNode.FbDecomposition.OutputBranches)
                                {
                                    var junctionOutputBranch = outputBranch as IFunctionBlockOutputJunctionBranch;
                                    if (junctionOutputBranch != null)
                                    {
                                        foreach (var outputSubBranch in junctionOutputBranch.AllSubBranches)
                                        {
                                            if (inputSubBranch.MainInput.Entity.Descriptor == outputSubBranch.MainOutput.Entity.Descriptor)
                                            {
                                                AlignTempMemories(previousNode, outputBranch, outputSubBranch, functionBlockTreeNode, inputBranch, inputSubBranch);
                                                AlignTreeNodeInputBranches(previousNode);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            CreateSpaceForFixedInput(functionBlockTreeNode, inputBranch, inputSubBranch);
                        }
                    }
                }
                var hybridMergeInputBranch = inputBranch as IFunctionBlockInputHybridMergeBranch;
                if (hybridMergeInputBranch != null)
                {
                    foreach (var inputSubBranch in hybridMergeInputBranch.AllSubBranches)
                    {
                        if (inputSubBranch.MainInput.IsTempJunction)
                        {
                            foreach (var previousNode in functionBlockTreeNode.ParentNodes)
                            {
                                foreach (var outputBranch in previousNode.FbDecomposition.OutputBranches)
                                {
                                    var junctionOutputBranch = outputBranch as IFunctionBlockOutputJunctionBranch;
                                    if (junctionOutputBranch != null)
                                    {
                                        foreach (var outputSubBranch in junctionOutputBranch.AllSubBranches)
                                        {
                                            if (inputSubBranch.MainInput.Entity.Descriptor == outputSubBranch.MainOutput.Entity.Descriptor)
                                            {
                                                AlignTreeNodeInputBranches(previousNode);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the input's row to its left: any node at a lower horizontal level for which
        /// IsAtLeastOneItemOverTheRow holds for the input's current row is in the way. If none of
        /// those blockers is placed, each is pushed down one row along with the nodes below it in
        /// its level; otherwise this node's sub-branch is moved down one row. The check repeats,
        /// reading the row again, until nothing blocks; unlike AlignBranches there is no pass
        /// limit.
        /// </summary>
        private void CreateSpaceForFixedInput(IFunctionBlockTreeNode functionBlockTreeNode, IFunctionBlockInputBranch inputBranch, IFunctionBlockInputSubBranch inputSubBranch)
        {
            var allNodesMinusCurrent = from n in _allNodes where n.HorizontalLevel < functionBlockTreeNode.HorizontalLevel select n;
            var allNodesUnderXRow = from n in allNodesMinusCurrent where n.HorizontalLevel < functionBlockTreeNode.HorizontalLevel && n.IsAtLeastOneItemOverTheRow(inputSubBranch.MainInput.ViewModel.Row) select n;
            
            if (allNodesUnderXRow.Any())
            {
                var hasBeenPlaced = false;
                while (!hasBeenPlaced)
                {
                    // Blockers are moved only when none of them is placed; if even one is placed,
                    // the current sub-branch moves instead.
                    if (allNodesUnderXRow.All(n => !n.IsPlaced))
                    {
                        foreach (var treeNodeOverPath in allNodesUnderXRow.ToList())
                        {
                            // Every node in the blocker's level at its vertical level or below
                            // moves one row, so the level keeps its vertical order.
                            var nodesUnderToTheRightTree = from n in _allNodes where n.HorizontalLevel == treeNodeOverPath.HorizontalLevel && n.VerticalLevel >= treeNodeOverPath.VerticalLevel select n;
                            foreach (var treeNode in nodesUnderToTheRightTree)
                            {
                                treeNode.MoveTo(0, 1);
                            }
                        }
                    }
                    else
                    {
                        DecompositionOffset decompositionOffset;
                        var majorSubBranch = inputSubBranch as IFunctionBlockInputMajorSubBranch;
                        if (majorSubBranch != null)
                        {
                            // Returns how many columns and rows the move added to this
                            // decomposition, which drives the shifts below.
                            decompositionOffset = functionBlockTreeNode.FbDecomposition.MoveMajorInputBranch(inputBranch, majorSubBranch, 1);
                        }
                        else
                        {
                            var minorSubBranch = inputSubBranch as IFunctionBlockInputMinorSubBranch;
                            if (minorSubBranch != null)
                            {
                                decompositionOffset = functionBlockTreeNode.FbDecomposition.MoveMinorInputBranch(inputBranch, minorSubBranch, 1);
                            }
                            else
                            {
                                // Only major and minor input sub-branches can be moved; any other
                                // sub-branch type throws.
                                throw new InvalidOperationException();
                            }
                        }

                        // Added columns widen this node. The other nodes in the same level get the
                        // same number of output columns so the level keeps one width. Nodes
                        // further right are shifted by the same amount.
                        if (decompositionOffset.ColumnAdded != 0)
                        {
                            var nodesAtRow = from n in _allNodes where n.HorizontalLevel == functionBlockTreeNode.HorizontalLevel && n.VerticalLevel != functionBlockTreeNode.VerticalLevel select n;
                            foreach (var node in nodesAtRow)
                            {
                                node.FbDecomposition.AddOutputColumns(decompositionOffset.ColumnAdded);
                            }

                            var allNodesToTheRight = from n in _allNodes where n.HorizontalLevel > functionBlockTreeNode.HorizontalLevel select n;
                            foreach (var node in allNodesToTheRight)
                            {
                                node.MoveTo(decompositionOffset.ColumnAdded, 0);
                            }
                        }

                        if (decompositionOffset.RowAdded != 0)
                        {
                            // Added rows push down only the nodes below this one in the same
                            // level; nodes at other levels are left for the next check.
                            var allNodesToTheRightTree = from n in _allNodes where n.HorizontalLevel == functionBlockTreeNode.HorizontalLevel && n.VerticalLevel > functionBlockTreeNode.VerticalLevel select n;
                            foreach (var treeNode in allNodesToTheRightTree)
                            {
                                treeNode.MoveTo(0, decompositionOffset.RowAdded);
                            }
                        }
                    }

                    var aNodesMinusCurrent = from n in _allNodes where n.HorizontalLevel < functionBlockTreeNode.HorizontalLevel select n;
                    // Recomputed because the input's row and the blockers' rows may have changed
                    // during this pass.
                    allNodesUnderXRow = from n in aNodesMinusCurrent where n.HorizontalLevel < functionBlockTreeNode.HorizontalLevel && n.IsAtLeastOneItemOverTheRow(inputSubBranch.MainInput.ViewModel.Row) select n;
                    if (!allNodesUnderXRow.Any())
                    {
                        hasBeenPlaced = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same as CreateSpaceForFixedInput but to the right: blockers are nodes at higher
        /// horizontal levels, tested against the output's row, and this node's output sub-branch is
        /// the one moved.
        /// </summary>
        private void CreateSpaceForFixedOutput(IFunctionBlockTreeNode functionBlockTreeNode, IFunctionBlockOutputBranch outputBranch, IFunctionBlockOutputSubBranch outputSubBranch)
        {
            var allNodesMinusCurrent = from n in _allNodes where n.HorizontalLevel > functionBlockTreeNode.HorizontalLevel select n;
            var allNodesUnderXRow = from n in allNodesMinusCurrent where n.HorizontalLevel > functionBlockTreeNode.HorizontalLevel && n.IsAtLeastOneItemOverTheRow(outputSubBranch.MainOutput.ViewModel.Row) select n;

            if (allNodesUnderXRow.Any())
            {
                bool hasBeenPlaced = false;
                while (!hasBeenPlaced)
                {
                    // As on the input side, blockers move down only while none of them is placed.
                    if (allNodesUnderXRow.All(n => !n.IsPlaced))
                    {
                        foreach (var treeNodeOverPath in allNodesUnderXRow.ToList())
                        {
                            var nodesUnderToTheRightTree = from n in _allNodes where n.HorizontalLevel == treeNodeOverPath.HorizontalLevel && n.VerticalLevel >= treeNodeOverPath.VerticalLevel select n;
                            foreach (var treeNode in nodesUnderToTheRightTree)
                            {
                                treeNode.MoveTo(0, 1);
                            }
                        }
                    }
                    else
                    {
                        DecompositionOffset decompositionOffset;
                        var majorSubBranch = outputSubBranch as IFunctionBlockOutputMajorSubBranch;
                        if (majorSubBranch != null)
                        {
                            decompositionOffset = functionBlockTreeNode.FbDecomposition.MoveMajorOutputBranch(outputBranch, majorSubBranch, 1);
                        }
                        else
                        {
                            var minorSubBranch = outputSubBranch as IFunctionBlockOutputMinorSubBranch;
                            if (minorSubBranch != null)
                            {
                                decompositionOffset = functionBlockTreeNode.FbDecomposition.MoveMinorOutputBranch(outputBranch, minorSubBranch, 1);
                            }
                            else
                            {
                                throw new InvalidOperationException();
                            }
                        }

                        if (decompositionOffset.ColumnAdded != 0)
                        {
                            var nodesAtRow = from n in _allNodes where n.HorizontalLevel == functionBlockTreeNode.HorizontalLevel && n.VerticalLevel != functionBlockTreeNode.VerticalLevel select n;
                            foreach (var node in nodesAtRow)
                            {
                                node.FbDecomposition.AddOutputColumns(decompositionOffset.ColumnAdded);
                            }

                            var allNodesToTheRight = from n in _allNodes where n.HorizontalLevel > functionBlockTreeNode.HorizontalLevel select n;
                            foreach (var node in allNodesToTheRight)
                            {
                                node.MoveTo(decompositionOffset.ColumnAdded, 0);
                            }
                        }

                        if (decompositionOffset.RowAdded != 0)
                        {
                            var allNodesToTheRightTree = from n in _allNodes where n.HorizontalLevel == functionBlockTreeNode.HorizontalLevel && n.VerticalLevel > functionBlockTreeNode.VerticalLevel select n;
                            foreach (var treeNode in allNodesToTheRightTree)
                            {
                                treeNode.MoveTo(0, decompositionOffset.RowAdded);
                            }
                        }

                    }
                    // The blocker set is rebuilt from the current layout, since the output's row
                    // may have moved in this pass.
                    allNodesUnderXRow = from n in _allNodes where n.HorizontalLevel > functionBlockTreeNode.HorizontalLevel && n.IsAtLeastOneItemOverTheRow(outputSubBranch.MainOutput.ViewModel.Row) select n;
                    if (!allNodesUnderXRow.Any())
                    {
                        hasBeenPlaced = true;
                    }
                }
            }
        }

        /// <summary>
        /// Puts a linked output (left node) and input (right node) on the same row, clears the
        /// nodes between them, then places the input in the column right after the output. Only the
        /// sub-branch that sits higher is moved down, by the row difference; nothing is moved up.
        /// </summary>
        private void AlignTempMemories(IFunctionBlockTreeNode leftFunctionBlockTreeNode, IFunctionBlockOutputBranch outputBranch, IFunctionBlockOutputSubBranch outputSubBranch, IFunctionBlockTreeNode rightFunctionBlockTreeNode, IFunctionBlockInputBranch inputBranch, IFunctionBlockInputSubBranch inputSubBranch)
        {
            DecompositionOffset decompositionOffset;
            // Example: output on row 4 and input on row 1 moves the right node's input sub-branch
            // down 3 rows; output on row 1 and input on row 4 moves the left node's output
            // sub-branch down 3. Equal rows skip both blocks.
            if (outputSubBranch.MainOutput.ViewModel.Row > inputSubBranch.MainInput.ViewModel.Row)
            {
                var rowsToAdd = outputSubBranch.MainOutput.ViewModel.Row - inputSubBranch.MainInput.ViewModel.Row;
                var majorSubBranch = inputSubBranch as IFunctionBlockInputMajorSubBranch;
                if (majorSubBranch != null)
                {
                    decompositionOffset = rightFunctionBlockTreeNode.FbDecomposition.MoveMajorInputBranch(inputBranch, majorSubBranch, rowsToAdd);
                }
                else
                {
                    var minorSubBranch = inputSubBranch as IFunctionBlockInputMinorSubBranch;
                    if (minorSubBranch != null)
                    {
                        decompositionOffset = rightFunctionBlockTreeNode.FbDecomposition.MoveMinorInputBranch(inputBranch, minorSubBranch, rowsToAdd);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }

                // Added columns and rows are spread around the right node the same way
                // CreateSpaceForFixedInput does it.
                if (decompositionOffset.ColumnAdded != 0)
                {
                    var nodesAtRow = from n in _allNodes where n.HorizontalLevel == rightFunctionBlockTreeNode.HorizontalLevel && n.VerticalLevel != rightFunctionBlockTreeNode.VerticalLevel select n;
                    foreach (var node in nodesAtRow)
                    {
                        node.FbDecomposition.AddOutputColumns(decompositionOffset.ColumnAdded);
                    }

                    var allNodesToTheRight = from n in _allNodes where n.HorizontalLevel > rightFunctionBlockTreeNode.HorizontalLevel select n;
                    foreach (var node in allNodesToTheRight)
                    {
                        node.MoveTo(decompositionOffset.ColumnAdded, 0);
                    }
                }

                if (decompositionOffset.RowAdded != 0)
                {
                    var allNodesToTheRightTree = from n in _allNodes where n.HorizontalLevel == rightFunctionBlockTreeNode.HorizontalLevel && n.VerticalLevel > rightFunctionBlockTreeNode.VerticalLevel select n;
                    foreach (var treeNode in allNodesToTheRightTree)
                    {
                        treeNode.MoveTo(0, decompositionOffset.RowAdded);
                    }
                }
            }
            else if (outputSubBranch.MainOutput.ViewModel.Row < inputSubBranch.MainInput.ViewModel.Row)
            {

                var rowsToAdd = inputSubBranch.MainInput.ViewModel.Row - outputSubBranch.MainOutput.ViewModel.Row;
                var majorSubBranch = outputSubBranch as IFunctionBlockOutputMajorSubBranch;
                if (majorSubBranch != null)
                {
                    decompositionOffset = leftFunctionBlockTreeNode.FbDecomposition.MoveMajorOutputBranch(outputBranch, majorSubBranch, rowsToAdd);
                }
                else
                {
                    var minorSubBranch = outputSubBranch as IFunctionBlockOutputMinorSubBranch;
                    if (minorSubBranch != null)
                    {
                        decompositionOffset = leftFunctionBlockTreeNode.FbDecomposition.MoveMinorOutputBranch(outputBranch, minorSubBranch, rowsToAdd);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }

                // Same spreading of added columns and rows, around the left node this time.
                if (decompositionOffset.ColumnAdded != 0)
                {
                    var nodesAtRow = from n in _allNodes where n.HorizontalLevel == leftFunctionBlockTreeNode.HorizontalLevel && n.VerticalLevel != leftFunctionBlockTreeNode.VerticalLevel select n;
                    foreach (var node in nodesAtRow)
                    {
                        node.FbDecomposition.AddOutputColumns(decompositionOffset.ColumnAdded);
                    }

                    var allNodesToTheRight = from n in _allNodes where n.HorizontalLevel > leftFunctionBlockTreeNode.HorizontalLevel select n;
                    foreach (var node in allNodesToTheRight)
                    {
                        node.MoveTo(decompositionOffset.ColumnAdded, 0);
                    }
                }

                if (decompositionOffset.RowAdded != 0)
                {
                    var allNodesToTheRightTree = from n in _allNodes where n.HorizontalLevel == leftFunctionBlockTreeNode.HorizontalLevel && n.VerticalLevel > leftFunctionBlockTreeNode.VerticalLevel select n;
                    foreach (var treeNode in allNodesToTheRightTree)
                    {
                        treeNode.MoveTo(0, decompositionOffset.RowAdded);
                    }
                }
            }

            // Blockers are nodes strictly between the two horizontal levels that have an item over
            // the input's row; adjacent levels leave nothing to check.
            var rowUnderStraightPath = from n in _allNodes where leftFunctionBlockTreeNode.HorizontalLevel < n.HorizontalLevel && n.HorizontalLevel < rightFunctionBlockTreeNode.HorizontalLevel select n;
            var allNodesUnderLeftToRight = from n in rowUnderStraightPath where leftFunctionBlockTreeNode.HorizontalLevel < n.HorizontalLevel && n.HorizontalLevel < rightFunctionBlockTreeNode.HorizontalLevel && n.IsAtLeastOneItemOverTheRow(inputSubBranch.MainInput.ViewModel.Row) select n;

            if (allNodesUnderLeftToRight.Any())
            {
                var hasBeenPlaced = false;
                while (!hasBeenPlaced)
                {
                    // While no blocker is placed they are pushed down; otherwise both sub-branches
                    // move down one row together, so the output and input stay level with each
                    // other.
                    if (allNodesUnderLeftToRight.All(n => !n.IsPlaced))
                    {
                        foreach (var treeNodeOverPath in allNodesUnderLeftToRight.ToList())
                        {
                            var nodesUnderToTheRightTree = from n in _allNodes where n.HorizontalLevel == treeNodeOverPath.HorizontalLevel && n.VerticalLevel >= treeNodeOverPath.VerticalLevel select n;
                            foreach (var treeNode in nodesUnderToTheRightTree)
                            {
                                treeNode.MoveTo(0, 1);
                            }
                        }
                    }
                    else
                    {
                        DecompositionOffset decompositionOffset2;
                        var majorSubBranch2 = outputSubBranch as IFunctionBlockOutputMajorSubBranch;
                        if (majorSubBranch2 != null)
                        {
                            decompositionOffset2 = leftFunctionBlockTreeNode.FbDecomposition.MoveMajorOutputBranch(outputBranch, majorSubBranch2, 1);
                        }
                        else
                        {
                            var minorSubBranch2 = outputSubBranch as IFunctionBlockOutputMinorSubBranch;
                            if (minorSubBranch2 != null)
                            {
                                decompositionOffset2 = leftFunctionBlockTreeNode.FbDecomposition.MoveMinorOutputBranch(outputBranch, minorSubBranch2, 1);
                            }
                            else
                            {
                                throw new InvalidOperationException();
                            }
                        }

                        if (decompositionOffset2.ColumnAdded != 0)
                        {
                            var nodesAtRow = from n in _allNodes where n.HorizontalLevel == leftFunctionBlockTreeNode.HorizontalLevel && n.VerticalLevel != leftFunctionBlockTreeNode.VerticalLevel select n;
                            foreach (var node in nodesAtRow)
                            {
                                node.FbDecomposition.AddOutputColumns(decompositionOffset2.ColumnAdded);
                            }

                            var allNodesToTheRight = from n in _allNodes where n.HorizontalLevel > leftFunctionBlockTreeNode.HorizontalLevel select n;
                            foreach (var node in allNodesToTheRight)
                            {
                                node.MoveTo(decompositionOffset2.ColumnAdded, 0);
                            }
                        }

                        if (decompositionOffset2.RowAdded != 0)
                        {
                            var allNodesToTheRightTree = from n in _allNodes where n.HorizontalLevel == leftFunctionBlockTreeNode.HorizontalLevel && n.VerticalLevel > leftFunctionBlockTreeNode.VerticalLevel select n;
                            foreach (var treeNode in allNodesToTheRightTree)
                            {
                                treeNode.MoveTo(0, decompositionOffset2.RowAdded);
                            }
                        }

                        // The input is moved after the output so both end one row lower than
                        // before this pass.
                        DecompositionOffset decompositionOffset3;
                        var majorSubBranch3 = inputSubBranch as IFunctionBlockInputMajorSubBranch;
                        if (majorSubBranch3 != null)
                        {
                            decompositionOffset3 = rightFunctionBlockTreeNode.FbDecomposition.MoveMajorInputBranch(inputBranch, majorSubBranch3, 1);
                        }
                        else
                        {
                            var minorSubBranch3 = inputSubBranch as IFunctionBlockInputMinorSubBranch;
                            if (minorSubBranch3 != null)
                            {
                                decompositionOffset3 = rightFunctionBlockTreeNode.FbDecomposition.MoveMinorInputBranch(inputBranch, minorSubBranch3, 1);
                            }
                            else
                            {
                                throw new InvalidOperationException();
                            }
                        }

                        if (decompositionOffset3.ColumnAdded != 0)
                        {
                            var nodesAtRow = from n in _allNodes where n.HorizontalLevel == rightFunctionBlockTreeNode.HorizontalLevel && n.VerticalLevel != rightFunctionBlockTreeNode.VerticalLevel select n;
                            foreach (var node in nodesAtRow)
                            {
                                node.FbDecomposition.AddOutputColumns(decompositionOffset3.ColumnAdded);
                            }

                            var allNodesToTheRight = from n in _allNodes where n.HorizontalLevel > rightFunctionBlockTreeNode.HorizontalLevel select n;
                            foreach (var node in allNodesToTheRight)
                            {
                                node.MoveTo(decompositionOffset3.ColumnAdded, 0);
                            }
                        }

                        if (decompositionOffset3.RowAdded != 0)
                        {
                            var allNodesToTheRightTree = from n in _allNodes where n.HorizontalLevel == rightFunctionBlockTreeNode.HorizontalLevel && n.VerticalLevel > rightFunctionBlockTreeNode.VerticalLevel select n;
                            foreach (var treeNode in allNodesToTheRightTree)
                            {
                                treeNode.MoveTo(0, decompositionOffset3.RowAdded);
                            }
                        }
                    }
                    // Re-evaluated against the input's new row after the moves of this pass.
                    allNodesUnderLeftToRight = from n in rowUnderStraightPath where leftFunctionBlockTreeNode.HorizontalLevel < n.HorizontalLevel && n.HorizontalLevel < rightFunctionBlockTreeNode.HorizontalLevel && n.IsAtLeastOneItemOverTheRow(inputSubBranch.MainInput.ViewModel.Row) select n;
                    if (!allNodesUnderLeftToRight.Any())
                    {
                        hasBeenPlaced = true;
                    }
                }
            }


            // Example: an output main at column 6 puts the input main at column 7; an input
            // already at column 7 is left as it is.
            if (inputSubBranch.MainInput.ViewModel.Column != outputSubBranch.MainOutput.ViewModel.Column + 1)
            {
                inputSubBranch.ShiftFixedMainInputInNewColumnAndComplete(outputSubBranch.MainOutput.ViewModel.Column + 1);
            }
        }
        #endregion
        #region Connect methods
        private void ConnectFixedInput(IFunctionBlockInputFixedBranch inputFixedBranch, int minColumn)
        {
            foreach (var inputSubBranch in inputFixedBranch.AllSubBranches)
            {
                // ConnectBranches passes 0, so every fixed input starts at the left column.
                inputSubBranch.ShiftFixedMainInputInNewColumnAndComplete(minColumn);
            }
        }
        private void ConnectFixedOutput(IFunctionBlockOutputFixedBranch outputFixedBranch, int maxColumn)
        {
            foreach (var outputSubBranch in outputFixedBranch.AllSubBranches)
            {
                // maxColumn is the rightmost column used when ConnectBranches began, so all fixed
                // outputs end in one column.
                outputSubBranch.ShiftFixedMainOutputInNewColumnAndComplete(maxColumn);
            }
        }

        private void ConnectJunctionInput(IFunctionBlockInputJunctionBranch inputJunctionBranch, int minColumn)
        {
            // The query of temp output sub-branches across all decompositions is lazy and runs
            // again for each temp input it is searched for.
            var outputSubBranchs = from outBranch in _allDecompositions.SelectMany(d => d.OutputBranches)
                                   from outSubBranch in outBranch.AllSubBranches
                                   where outSubBranch.MainOutput.IsTempJunction
                                   select outSubBranch;

            foreach (var inputSubBranch in inputJunctionBranch.AllSubBranches)
            {
                if (inputSubBranch.MainInput.IsTempJunction)
                {
                    // First throws InvalidOperationException when no temp output carries the
                    // input's descriptor; if several do, the first in decomposition order is used.
                    var outputSubBranch = outputSubBranchs.First(b => b.MainOutput.Entity.Descriptor == inputSubBranch.MainInput.Entity.Descriptor);
                    Connect(outputSubBranch, inputSubBranch);
                }
                else
                {
                    // Non-temp inputs are moved to the left column like fixed inputs.
                    inputSubBranch.ShiftFixedMainInputInNewColumnAndComplete(minColumn);
                }
            }
        }
        /// <summary>
        /// Same handling as ConnectJunctionInput, applied to hybrid main input branches.
        /// </summary>
        private void ConnectHybridMainInput(IFunctionBlockInputHybridMainBranch inputHybridMainBranch, int minColumn)
        {
            var outputSubBranchs = from outBranch in _allDecompositions.SelectMany(d => d.OutputBranches)
                                   from outSubBranch in outBranch.AllSubBranches
                                   where outSubBranch.MainOutput.IsTempJunction
                                   select outSubBranch;

            foreach (var inputSubBranch in inputHybridMainBranch.AllSubBranches)
            {
                if (inputSubBranch.MainInput.IsTempJunction)
                {
                    var outputSubBranch = outputSubBranchs.First(b => b.MainOutput.Entity.Descriptor == inputSubBranch.MainInput.Entity.Descriptor);
                    Connect(outputSubBranch, inputSubBranch);
                }
                else
                {
                    inputSubBranch.ShiftFixedMainInputInNewColumnAndComplete(minColumn);
                }
            }
        }

        /// <summary>
        /// Fills the columns strictly between the output's last column and the input's first column
        /// with link nodes on the output's row, then converts both ends. AlignTempMemories is what
        /// brings the paired input onto that row. Example: an output at column 3 with width 2 ends
        /// at 4, so an input at column 7 gets link nodes at columns 5 and 6; an input at column 5,
        /// or further left, gets none.
        /// </summary>
        private void Connect(IFunctionBlockOutputSubBranch outputSubBranch, IFunctionBlockInputSubBranch inputSubBranch)
        {
            var currentLastColumn = outputSubBranch.MainOutput.ViewModel.Column + outputSubBranch.MainOutput.ViewModel.Width - 1;
            var nextFirstColumn = inputSubBranch.MainInput.ViewModel.Column;

            if (currentLastColumn + 1 != nextFirstColumn)
            {
                // Create space between the two input/output
                for (int i = currentLastColumn + 1; i < nextFirstColumn; i++)
                {
                    // The element name here is upper-cased, unlike the link nodes built in
                    // LinkItemsEachOther.
                    var linkNode = new LadderEntity()
                    {
                        Row = outputSubBranch.MainOutput.ViewModel.Row, Column = i, ElementType = ProgramElementTypes.LinkedNode, ElementName = ProgramElementTypes.LinkedNode.ToString().ToUpperInvariant(), ChosenConnection = Connections.MergeNode
                    };
                    inputSubBranch.AddConnector(linkNode);
                }
            }

            // Both conversions run whether or not any link node was added.
            inputSubBranch.ConvertInputJunction();
            outputSubBranch.ConvertOutputJunction();
        }
        #endregion

        #endregion

    }
}
