/*
 * Orders the function blocks of one ladder rung for IL conversion and reports layout errors into
 * the conversion result. For each function block, the code first records the elements wired to
 * each of its input rows on the left and output rows on the right. Those hierarchies drive the
 * checks: management-level limits on blocks in series or parallel, a block whose own output
 * reappears among both its children and its parents, and blocks not connected to the rest of the
 * rung. Errors go into the ILConversionResult. If the result reports failure, the blocks come back
 * unsorted; otherwise they are linked as nodes and placed with parents ahead of children.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    using Microsoft.Practices.ServiceLocation;

    /// <summary>
    /// Stateless; every member is static and all working data is passed between the methods as
    /// arguments.
    /// </summary>
    public class LadderFunctionBlockViewModelsSorter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Returns the function blocks in evaluation order when no error has been recorded, else in
        /// the order they appear in allItems.
        /// </summary>
        public static IEnumerable<LadderFunctionBlockViewModel> SortFunctionBlockViewModels(
            ILConversionResult conversionResult,
            IEnumerable<LadderElementViewModel> allItems)
        {
            // Built once and reused by every check and by the sort, so each block's neighbour
            // search runs only once.
            IEnumerable<FunctionBlockHierarchy> rootFunctionBlocks = BuildFunctionBlockHierarchies(allItems);
            
            // The parallel check runs only when series use is allowed. When series use is not
            // allowed, any second block already fails, so a parallel check would add nothing.
            if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsMultiFbInSerial(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
            {
                // True as soon as the rung holds more than one function block, whatever their
                // wiring.
                if (PreventSeveralFunctionBlockInSerial(rootFunctionBlocks))
                {
                    // The error is attached to every function block of the rung, not only to the
                    // extra ones.
                    foreach (var functionBlockViewModel in allItems.OfType<LadderFunctionBlockViewModel>())
                        {
                            var message = new DebugMessageViewModelBase(
                                LocalizationResources.LadderMultipleFunctionBlocks,
                                functionBlockViewModel,
                                MessageLevel.Error,
                                MessageSource.RungConsistency, false, true);
                            conversionResult.AddLadderError(message);
                        }
                }
            }
            else if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsMultiFbInParallal(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
            {
                // Unlike the series case, this needs at least one pair of blocks found in
                // parallel.
                if (PreventSeveralFunctionBlockInParallal(rootFunctionBlocks))
                {
                    foreach (var functionBlockViewModel in allItems.OfType<LadderFunctionBlockViewModel>())
                        {
                            var message = new DebugMessageViewModelBase(
                                LocalizationResources.ParallelMultipleFunctionBlocks,
                                functionBlockViewModel,
                                MessageLevel.Error,
                                MessageSource.Conversion, false, true);
                            conversionResult.AddLadderError(message);
                        }
                }
            }

            // UC1: Prevent a unary FB from having an output in the middle of a parallel branch
            foreach (var functionBlockHierarchy in rootFunctionBlocks)
            {
                // Only blocks that list themselves among their full children are examined; a block
                // must also list itself among its full parents to be reported.
                if (functionBlockHierarchy.FullChildren.Any(c => c.EntityId.Id == functionBlockHierarchy.Id))
                {
                    // if the first child is the same -> it is in series -> multiple conversion will manage it.
                    if (functionBlockHierarchy.FullParents.Any(c => c.EntityId.Id == functionBlockHierarchy.Id))
                    {
                        // same as children -> we are in it
                        // invalid case in LadderToIlConversion (only a part will be converted)
                        var message = new DebugMessageViewModelBase(
                            string.Format(
                                LocalizationResources.LadderToIlConversionError_InvalidOutputWithORInParallel,
                                functionBlockHierarchy.FunctionBlockViewModel.Descriptor),
                            functionBlockHierarchy.FunctionBlockViewModel,
                            MessageLevel.Error,
                            MessageSource.Conversion, false, true);
                        conversionResult.AddLadderError(message);
                    }
                }
            }

            #region USE CASE 2: Prevent that several FB are nested together in a rung
            // Detect rungs on two lines
            IEnumerable<LadderFunctionBlockViewModel> functionBlocksInError;
            // Adds one error per block that is unreachable from the first block's connected group.
            if (ShouldBeSplit(rootFunctionBlocks, out functionBlocksInError))
            {
                foreach (var functionBlockInError in functionBlocksInError)
                {
                    var message = new DebugMessageViewModelBase(
                        string.Format(LocalizationResources.SeveralFbNestedRungMessage, functionBlockInError.Descriptor),
                        functionBlockInError,
                        MessageLevel.Error,
                        MessageSource.Conversion, false, true);
                    conversionResult.AddLadderError(message);
                }
            }

            // Once any check above has made the result fail, ordering is skipped, since the
            // conversion will not use it.
            if (!conversionResult.Success)
            {
                // The hierarchies were built in allItems order, so this returns the blocks in that
                // order.
                return rootFunctionBlocks.Select(fb => fb.FunctionBlockViewModel);
            }
            #endregion

            // Nodes are linked with AllChildren/AllParents, whereas the checks above used the
            // Full* collections.
            var unaryFunctionBlockNodes = BuildUnaryFunctionBlockNode(rootFunctionBlocks);
            return SortFunctionBlock(unaryFunctionBlockNodes);
        }

        #endregion

        #region Methods

        /// <summary>
        /// For each function block, finds the element touching each input row on its left edge and
        /// each output row on its right edge, then expands them into parent and child chains. Min
        /// and Max throw if allItems is empty.
        /// </summary>
        private static IEnumerable<FunctionBlockHierarchy> BuildFunctionBlockHierarchies(
                IEnumerable<LadderElementViewModel> allItems)
        {
            var functionBlockHierarchies = new List<FunctionBlockHierarchy>();
            int min = allItems.Min(i => i.Column);
            int max = allItems.Max(i => i.Column + i.Width - 1);

            foreach (var fb in allItems.OfType<LadderFunctionBlockViewModel>())
            {
                var FunctionBlockHierarchy = new FunctionBlockHierarchy(fb);
                int row = fb.Row;
                int column = fb.Column;

                // Left side inputs
                for (int i = row; i < row + fb.Inputs.Count; i++)
                {
                    var right = false;
                    // Matches an element whose row span covers row i and whose right edge ends
                    // exactly at the block's column. For example, an element at column 2 with
                    // width 3 matches a block at column 5.
                    var e = allItems.FirstOrDefault(
                        el =>
                        el.Row <= i && el.Row + el.Height > i &&
                        el.Column + el.Width == column);

                    // No element at row i -> nothing to do
                    if (e != null)
                    {
                        // A neighbouring function block counts only if row i is one of its output
                        // rows; its own chain is then not searched.
                        if (e is LadderFunctionBlockViewModel)
                        {
                            var fbVm = e as LadderFunctionBlockViewModel;
                            if (i >= fbVm.Row + fbVm.Outputs.Count)
                            {
                                // FBs cannot be in parallal -> code protection
                                continue;
                            }

                            right = true;
                        }
                        else
                        {
                            // A plain element that is not connected on its right does not feed
                            // this input, so the input gets no parent.
                            if (e.IsRightConnected == false)
                            {
                                continue;
                            }
                        }

                        // Both lists start with the neighbour itself, so a neighbouring function
                        // block is stored as a one-element parent chain.
                        var hierarchyLeft = new List<LadderElementViewModel> { e };
                        var hierarchyLeftAllParallal = new List<LadderElementViewModel> { e };

                        if (!right)
                        {
                                ProgramConverter.IncrementalLeftSearch(
                                    allItems,
                                    hierarchyLeft,
                                    e,
                                    Connections.Left,
                                    false, false);
                            // The same search with its first flag set collects the wider,
                            // parallel-inclusive chain used by the Full* checks.
                            ProgramConverter.IncrementalLeftSearch(
                                allItems,
                                hierarchyLeftAllParallal,
                                e,
                                Connections.Left,
                                true, false);
                        }

                        // i - row turns the absolute row into the input index, so a block at row 4
                        // gets index 0 for row 4.
                        FunctionBlockHierarchy.AddParents(i - row, hierarchyLeft, hierarchyLeftAllParallal);
                    }
                }

                // Right side outputs
                for (int i = row; i < row + fb.Outputs.Count; i++)
                {
                    var left = false;
                    // Matches an element starting exactly in the column just past the block's
                    // right edge and covering row i.
                    var e = allItems.FirstOrDefault(el =>
                        el.Row <= i && el.Row + el.Height > i &&
                        el.Column == column + fb.Width);

                    // No element at row i -> nothing to do
                    if (e != null)
                    {
                        if (e is LadderFunctionBlockViewModel)
                        {
                            var fbVm = e as LadderFunctionBlockViewModel;
                            // A neighbouring function block counts only if row i falls among its
                            // input rows.
                            if (i >= fbVm.Row + fbVm.Inputs.Count)
                            {
                                // FBs cannot be in parallal -> code protection
                                continue;
                            }

                            left = true;
                        }
                        else
                        {
                            // A plain element not connected on its left is not driven by this
                            // output and is ignored.
                            if (e.IsLeftConnected == false)
                            {
                                continue;
                            }
                        }

                        var hierarchyRight = new List<LadderElementViewModel> { e };
                        var hierarchyRightAllParallal = new List<LadderElementViewModel> { e };
                        if (!left)
                        {
                            ProgramConverter.IncrementalRightSearch(
                                allItems,
                                hierarchyRight,
                                e,
                                Connections.Left,
                                false, false);
                            ProgramConverter.IncrementalRightSearch(
                                allItems,
                                hierarchyRightAllParallal,
                                e,
                                Connections.Left,
                                true, false);
                        }

                        // i - row is the output index, counted from the block's first row.
                        FunctionBlockHierarchy.AddChildren(i - row, hierarchyRight, hierarchyRightAllParallal);
                    }
                }
                functionBlockHierarchies.Add(FunctionBlockHierarchy);
            }

            return functionBlockHierarchies;
        }

        private static bool PreventSeveralFunctionBlockInSerial(IEnumerable<FunctionBlockHierarchy> functionBlockHierarchies)
        {
            // Despite the name, this only counts blocks: true for two or more.
            return functionBlockHierarchies.Count() > 1;
        }

        /// <summary>
        /// Needs at least two blocks, then returns true on the first hierarchy pair whose
        /// AreInParallal test succeeds.
        /// </summary>
        private static bool PreventSeveralFunctionBlockInParallal(IEnumerable<FunctionBlockHierarchy> functionBlockHierarchies)
        {
            if (PreventSeveralFunctionBlockInSerial(functionBlockHierarchies) == false)
            {
                return false;
            }

            foreach (var currentFunctionBlockHierarchy in functionBlockHierarchies)
            {
                if (functionBlockHierarchies.Any(f => f.AreInParallal(currentFunctionBlockHierarchy)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tests whether all blocks form one connected group. It starts from the first hierarchy
        /// plus those parallel to it, then walks full parents and children.
        /// </summary>
        private static bool ShouldBeSplit(IEnumerable<FunctionBlockHierarchy> hierarchies, out IEnumerable<LadderFunctionBlockViewModel> functionBlocksInError)
        {
            // No multiple output element
            functionBlocksInError = new List<LadderFunctionBlockViewModel>();
            if (hierarchies.Count() > 0)
            {
                var randomFirstHierarchy = hierarchies.First();
                var connectedFunctionBlockHierarchies = new List<FunctionBlockHierarchy>();
                connectedFunctionBlockHierarchies.Add(randomFirstHierarchy);
                // The first hierarchy may be added twice if it tests parallel to itself; the
                // visited check during the walk absorbs that.
                connectedFunctionBlockHierarchies.AddRange(hierarchies.Where(h => randomFirstHierarchy.AreInParallal(h)));

                var allconnectedHierarchiesIds = new List<System.Guid>();
                // Check also child and parents
                foreach (var connectedFunctionBlockHierarchy in connectedFunctionBlockHierarchies)
                {
                    GetAllConnectedFunctionBlockViewModel(connectedFunctionBlockHierarchy, hierarchies, allconnectedHierarchiesIds);
                }

                // Every visited id is distinct, so a smaller count means some blocks were never
                // reached. For example, 3 blocks with 2 reached leaves 1 block in error.
                if (hierarchies.Count() != allconnectedHierarchiesIds.Count)
                {
                    // Deferred query over the visited id list; it yields exactly the blocks whose
                    // ids were not collected.
                    functionBlocksInError = hierarchies.Where(h => !allconnectedHierarchiesIds.Contains(h.Id)).Select(h => h.FunctionBlockViewModel);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first walk that records each reachable hierarchy id once, following function
        /// blocks found among full children and full parents.
        /// </summary>
        private static void GetAllConnectedFunctionBlockViewModel(FunctionBlockHierarchy hierarchy, IEnumerable<FunctionBlockHierarchy> hierarchies, List<System.Guid> connectedLadderElementGuids)
        {
            // The visited check stops the recursion on blocks already reached, which also ends
            // loops between parents and children.
            if (connectedLadderElementGuids.Contains(hierarchy.Id))
            {
                return;
            }

            connectedLadderElementGuids.Add(hierarchy.Id);

            foreach (var child in hierarchy.FullChildren.OfType<LadderFunctionBlockViewModel>())
            {
                // First throws if a child block has no hierarchy in the list.
                GetAllConnectedFunctionBlockViewModel(hierarchies.First(h => h.Id == child.EntityId.Id), hierarchies, connectedLadderElementGuids);
            }

            foreach (var parent in hierarchy.FullParents.OfType<LadderFunctionBlockViewModel>())
            {
                GetAllConnectedFunctionBlockViewModel(hierarchies.First(h => h.Id == parent.EntityId.Id), hierarchies, connectedLadderElementGuids);
            }
        }

        /// <summary>
        /// Creates one node per hierarchy, in hierarchy order, then wires parent and child links
        /// between those node instances.
        /// </summary>
        private static IEnumerable<FunctionBlockNode> BuildUnaryFunctionBlockNode(IEnumerable<FunctionBlockHierarchy> functionBlockHierarchies)
        {
            var listFunctionBlockNode = functionBlockHierarchies.Select(fb => new FunctionBlockNode(fb.FunctionBlockViewModel)).ToList();

            foreach (var hierarachy in functionBlockHierarchies)
            {
                var node = listFunctionBlockNode.First(n => n.Id == hierarachy.Id);

                if (hierarachy.HasChild)
                {
                    foreach (var child in hierarachy.AllChildren.OfType<LadderFunctionBlockViewModel>())
                    {
                        // Ids are read from the view model's Entity cast to EntityId, which must
                        // match the node ids built from the same view models.
                        node.AddChildNode(listFunctionBlockNode.First(n => n.Id == ((EntityId)child.Entity).Id));
                    }
                }

                if (hierarachy.HasParent)
                {
                    foreach (var parent in hierarachy.AllParents.OfType<LadderFunctionBlockViewModel>())
                    {
                        node.AddParentNode(listFunctionBlockNode.First(n => n.Id == ((EntityId)parent.Entity).Id));
                    }
                }
            }

            return listFunctionBlockNode;
        }

        /// <summary>
        ///Order FBS with primary root list algorithm
        /// </summary>
        /// <param name="listFunctionBlockNode">
        ///Unaryfunction block node list with Parents and child using Guid reference
        /// </param>
        private static IEnumerable<LadderFunctionBlockViewModel> SortFunctionBlock(IEnumerable<FunctionBlockNode> listFunctionBlockNode)
        {
            // Starts with the parentless nodes sorted by row. Each later pass inserts at most one
            // child after its parents and earlier siblings.
            var orderedFbNodes = new List<FunctionBlockNode>();
            var rootNodes = listFunctionBlockNode.Where(fb => !fb.ParentNodes.Any());

            orderedFbNodes.AddRange(rootNodes.OrderBy(fb => fb.FunctionblockViewModel.Row));

            // At most 20 passes, each placing at most one node, so no more than 20 non-root nodes
            // are placed. Nodes never placed are absent from the returned sequence.
            for (var i = 20; i > 0; i--)
            {
                if (orderedFbNodes.Count == listFunctionBlockNode.Count())
                {
                    break;
                }

                // Set when a node was placed during this pass; it is used to leave the scan.
                var empty = false;
                foreach (var fbNode in orderedFbNodes)
                {
                    for (var j = 0; j < fbNode.ChildNodes.Count(); j++)
                    {
                        var child = fbNode.ChildNodes.ElementAt(j);
                        // A child already placed through another parent is skipped.
                        if (!orderedFbNodes.Contains(child))
                        {
                            // A child is placed only once all of its parents are already in the
                            // list.
                            if (child.ParentNodes.All(parent => orderedFbNodes.Contains(parent)))
                            {
                                var index = new List<int>();
                                foreach (var parent in child.ParentNodes)
                                {
                                    index.Add(orderedFbNodes.IndexOf(parent));
                                }

                                // Siblings listed before this child also bound its position. An
                                // unplaced sibling gives IndexOf -1, which never raises the
                                // maximum.
                                if (j > 0)
                                {
                                    for (var k = 0; k < j; k++)
                                    {
                                        index.Add(orderedFbNodes.IndexOf(fbNode.ChildNodes.ElementAt(k)));
                                    }
                                }

                                // Places the child right after the latest of those nodes. For
                                // example, if parents sit at indexes 0 and 2, tmp is 3.
                                var tmp = index.Max() + 1;
                                // The largest index is at most Count - 1, so tmp never exceeds
                                // Count, and Insert at Count appends.
                                if (tmp > orderedFbNodes.Count)
                                {
                                    orderedFbNodes.Add(child);
                                }
                                else
                                {
                                    orderedFbNodes.Insert(tmp, child);
                                }

                                empty = true;
                                // Leaving both loops after an insert is required, because the
                                // foreach is enumerating orderedFbNodes and would throw on the
                                // next step after the list changed.
                                break;
                            }
                        }
                    }

                    if (empty)
                    {
                        break;
                    }
                }
            }

            // Returns the view models in placement order, roots first by row.
            return orderedFbNodes.Select(node => node.FunctionblockViewModel);
        }

        #endregion
    }
}
