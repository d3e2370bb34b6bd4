/*
 * Merges the ladder results of several function-block decompositions into one ladder network,
 * linked through temporary addresses that one decomposition writes as a coil and others read as
 * normally open contacts. Each decomposition's reads and writes of those addresses go into a
 * FunctionBlockIoConstraints object, whose levels pick the principal reader when several
 * decompositions read the same address. The facticeFunctionBlocks list and the merge dictionary
 * are shared by SimpleLadderDecomposition, MultiFbInternalObjects and the tree node, so every
 * stage sees the same entries. Exceptions do not reach the caller; they become a single generic
 * error on the returned result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decomposition;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.TreeNode;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static class MultiFbConverter
    {
        private static readonly ILogger _logger = LoggerManager.Get("MultiFbConverter");

        #region AppendLocalLadderConversionResult

        /// <summary>
        /// Returns an empty result when there is no input. If any input failed, it returns only the
        /// errors and warnings of every input and no entities. Otherwise the result holds the
        /// laid-out entities of all decompositions and MinColumnNeeded. initialPouColmuns sets
        /// NeedExtraColumn and, less one, is the width passed to the width optimisation.
        /// </summary>
        public static LadderConversionResult AppendLocalLadderConversionResult(IEnumerable<LadderConversionResult> results, IEnumerable<string> tempAddresses, int initialPouColmuns)
        {
            var appendedResult = new LadderConversionResult();
            try
            {
                if (!results.Any())
                    return appendedResult;

                var errorAndWarningResults = results.Where(r => r.Success == false);
                if (errorAndWarningResults.Any())
                {
                    // Errors and warnings are gathered from all results, not only from the ones
                    // that failed.
                    appendedResult.Errors.AddRange(results.SelectMany(r => r.Errors));
                    appendedResult.Warnings.AddRange(results.SelectMany(r => r.Warnings));
                    // Errors or warnings, we stop here : no need to conert again
                    return appendedResult;
                }

                // Sized by the number of decompositions; index i in the loop below is the
                // decomposition number the constraints use.
                var constraints = new FunctionBlockIoConstraints(results.Count());

                var resultList = results.ToList();

                for (var i = 0; i < resultList.Count(); i++)
                {
                    var res = resultList.ElementAt(i);
                    // Entities are read column first, then row. A descriptor on several contacts
                    // or coils is registered once per occurrence, because no Distinct is applied.
                    var decompEntities = res.LadderEntities.OrderBy(l => l.Column).ThenBy(l => l.Row);
                    var inputVariables = decompEntities.Where(l => l.ElementType == ProgramElementTypes.NormallyOpenContact && tempAddresses.Contains(l.Descriptor)).Select(l => l.Descriptor);
                    if (inputVariables.Any())
                    {
                        foreach (var inputVariable in inputVariables)
                            constraints.AddInputTempMemory(i, inputVariable);
                    }

                    // Coils that write a temporary address are registered as outputs of
                    // decomposition i.
                    var outputVariables = decompEntities.Where(l => l.ElementType == ProgramElementTypes.Coil && tempAddresses.Contains(l.Descriptor)).Select(l => l.Descriptor);
                    if (outputVariables.Any())
                    {
                        foreach (var outputVariable in outputVariables)
                            constraints.AddOutputTempMemory(i, outputVariable);
                    }
                }

                // Build constraints
                constraints.BuildConstraints();
                // Levels are computed after the constraints are built; the merge loop below orders
                // by VerticalLevel and HorizontalLevel.
                constraints.ComputeLevels();

                // Merge passive temporary addresses
                var dictTempAddressMerge = new Dictionary<string, List<string>>();
                var impactedDecompositions = new List<IEnumerable<LadderConversionResult>>();
                var impactedDecompositionsCoil = new List<string>();
                // Only addresses read by more than one decomposition are kept. An address with
                // exactly the same readers as an earlier kept address is skipped. If T1 and T2 are
                // both read by decompositions 1 and 3, only T1 is processed. Both sequences come
                // from the same results order, so equal reader sets compare equal.
                foreach (var tempAddress in tempAddresses)
                {
                    var impactedResult = results.Where(d => d.LadderEntities.Any(l => l.ElementType == ProgramElementTypes.NormallyOpenContact && l.Descriptor == tempAddress));
                    if (impactedResult.Count() > 1 && impactedDecompositions.All(r => !r.SequenceEqual(impactedResult)))  // remove doublons (already merged)
                    {
                        impactedDecompositions.Add(impactedResult);
                        impactedDecompositionsCoil.Add(tempAddress);
                    }
                }

                // Parse each passive temporary address line to merge. Merge it with the rest of ladder for all implicated line.
                var facticeFunctionBlocks = new List<string>();

                var dictTempAddressMergeDecomposition = GetPassiveDecompositions(resultList, impactedDecompositionsCoil);

                // Each pass rebuilds SimpleLadderDecomposition objects from resultList, which the
                // previous pass replaced, so later merges work on the output of earlier ones.
                // resultList keeps one entry per decomposition, so Order still matches the
                // DecompositionNumber in the constraints built from the original input.
                foreach (var tempAddress in impactedDecompositionsCoil)
                {

                    // Init structure
                    var simpleDecompositions = new List<SimpleLadderDecomposition>();
                    for (var i = 0; i < resultList.Count(); i++)
                    {
                        // Each decomposition gets its list index as Order, together with the
                        // shared placeholder list and merge dictionary.
                        simpleDecompositions.Add(new SimpleLadderDecomposition(resultList.ElementAt(i).LadderEntities.ToList(), i, facticeFunctionBlocks,dictTempAddressMerge));
                    }

                    //Get SimpleDecomposititon to merge
                    var passiveDecomposition = simpleDecompositions.Where(d => d.LadderEntities.Any(l => l.ElementType == ProgramElementTypes.NormallyOpenContact && l.Descriptor == tempAddress));
                    var impactedDecompositionIndexes = passiveDecomposition.Select(d => d.Order);
                    var impactedFbConstraints = constraints.FunctionBlockIoConstraintss.Where(fb => impactedDecompositionIndexes.Contains(fb.DecompositionNumber));
                    // Among the readers of this address, the one with the lowest vertical level,
                    // then the lowest horizontal level, becomes the principal. The other readers
                    // are merged into it.
                    var firstFbConstraint = impactedFbConstraints.OrderBy(fb => fb.VerticalLevel).ThenBy(fb => fb.HorizontalLevel).First();
                    var principalDecomposition = passiveDecomposition.Single(fb => fb.Order == firstFbConstraint.DecompositionNumber);
                    var decompositions = passiveDecomposition.Except(new List<SimpleLadderDecomposition>() { principalDecomposition });

                    simpleDecompositions.Where(d => dictTempAddressMergeDecomposition[tempAddress].Contains(d.Order));

                    // Every reader is initialised for this address before
                    // BuildEquivalentLadderEntity and MergeDecompositions, which take the
                    // non-principal readers as arguments.
                    principalDecomposition.InitializeDecompositionItems(tempAddress);
                    foreach (var dec in decompositions)
                        dec.InitializeDecompositionItems(tempAddress);
                    principalDecomposition.BuildEquivalentLadderEntity(decompositions, tempAddress);

                    principalDecomposition.MergeDecompositions(decompositions);

                    // Refilled in simpleDecompositions order, including decompositions this merge
                    // did not touch.
                    resultList.Clear();
                    foreach (var sim in simpleDecompositions)
                    {
                        var localResult = new LadderConversionResult();
                        // Column span of the decomposition. Entities at column 2 (width 1) and
                        // column 5 (width 3) give maxCol 7 and minCol 2, so 6 columns. Max and Min
                        // throw on a decomposition with no entities, which ends in the catch.
                        var maxCol = sim.LadderEntities.Max(l => l.Column + ProgramElementTypeHelper.GetWidth(l.ElementType) - 1);
                        var minCol = sim.LadderEntities.Min(l => l.Column);

                        localResult.MinColumnNeeded = (maxCol - minCol) + 1;
                        foreach (var a in sim.LadderEntities)
                        {
                            localResult.LadderEntities.Add(a);
                        }
                        resultList.Add(localResult);
                    }
                }

                // Removing facticeFunctionBlocks
                var cleanResultList = new List<LadderConversionResult>();
                for (var i = 0; i < resultList.Count(); i++)
                {
                    // Built with the shared placeholder list but without the merge dictionary.
                    // PopFacticeFunctionBlock runs on every decomposition, and the column span is
                    // then recomputed as above.
                    var simpleDecomposition = new SimpleLadderDecomposition(resultList.ElementAt(i).LadderEntities.ToList(), i, facticeFunctionBlocks);
                    simpleDecomposition.PopFacticeFunctionBlock();
                    var localResult = new LadderConversionResult();
                    var maxCol = simpleDecomposition.LadderEntities.Max(l => l.Column + ProgramElementTypeHelper.GetWidth(l.ElementType) - 1);
                    var minCol = simpleDecomposition.LadderEntities.Min(l => l.Column);

                    localResult.MinColumnNeeded = (maxCol - minCol) + 1;
                    foreach (var a in simpleDecomposition.LadderEntities)
                    {
                        localResult.LadderEntities.Add(a);
                    }
                    cleanResultList.Add(localResult);
                }
                resultList = cleanResultList.ToList<LadderConversionResult>();

                // Bundles the temporary addresses, placeholder list and merge dictionary for every
                // decomposition wrapper and for the tree node.
                var internalObjects = new MultiFbInternalObjects(tempAddresses, facticeFunctionBlocks, dictTempAddressMerge);

                var functionBlocks = new List<IFunctionBlockDecomposition>();
                for (var i = 0; i < resultList.Count(); i++)
                {
                    var res = resultList.ElementAt(i);
                    // A decomposition still holding an entity whose descriptor is in
                    // facticeFunctionBlocks gets the Factice wrapper; all others get the regular
                    // one. Index i is passed as the decomposition number.
                    if (res.LadderEntities.Any(l => facticeFunctionBlocks.Contains(l.Descriptor)))
                    {
                        functionBlocks.Add(new FacticeFunctionBlockDecomposition(res, internalObjects, i));
                    }
                    else
                    {
                        functionBlocks.Add(new FunctionBlockDecomposition(res, internalObjects, i));
                    }
                }

                var functionBlockList = functionBlocks.ToList<IFunctionBlockDecomposition>();
                var mainTreeNode = new MainTreeNode(functionBlockList, constraints, internalObjects);
                // The tree steps run in this sequence on the same decomposition objects. The tree
                // is computed, formatted, aligned and connected before placeholders are replaced
                // and parallel branches merged. Width is optimised before height.
                mainTreeNode.ComputeTreeNode();
                mainTreeNode.FormatDecomposition();
                mainTreeNode.AlignBranches();
                mainTreeNode.ConnectBranches();
                mainTreeNode.ReplaceFacticeFunctionBlock();
                mainTreeNode.MergeParallelBranches();
                mainTreeNode.OptimizeLadderWidth(initialPouColmuns - 1);
                mainTreeNode.OptimizeLadderHeight();

                // Largest Column + Width over every view model of every decomposition, or 0 when
                // there are none. Entities ending at 4+1 and 9+2 give 11. Unlike the span above,
                // no minimum column is subtracted.
                appendedResult.MinColumnNeeded = functionBlockList.SelectMany(decomp => decomp.AllLadderViewModel).Select(ent => ent.Column + ent.Width).DefaultIfEmpty(0).OrderByDescending(maxCol => maxCol).FirstOrDefault();

                // Entities are read from the view models after layout, in decomposition order. The
                // cast below expects LadderEntities to be a List.
                var ladderEntities = functionBlockList.SelectMany(decomp => decomp.AllLadderViewModel.Select(vm => vm.Entity));

                ((List<LadderEntity>)appendedResult.LadderEntities).AddRange(ladderEntities);

                // 30 is also the limit named in the overflow message. Within it, NeedExtraColumn
                // is set when the merged ladder is wider than initialPouColmuns, for example 12
                // against 11. Above it, an error is added and NeedExtraColumn is left unset, while
                // the entities stay in the result.
                if (appendedResult.MinColumnNeeded <= 30)
                {
                    appendedResult.NeedExtraColumn = appendedResult.MinColumnNeeded > initialPouColmuns;
                }
                else
                {
                    appendedResult.Errors.Add(new DebugMessageViewModelBase(string.Format(LocalizationResources.MultipleFunctionBlocksColumnsOverflow, 30), -1, MessageLevel.ERROR, MessageSource.Conversion, false, true));
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller sees the generic
                // too-complex-ladder error.
                _logger.LogError(ex.Message);
                appendedResult.Errors.Add(new DebugMessageViewModelBase(LocalizationResources.LadderToIlConversionError_TooComplexLadder, -1, MessageLevel.ERROR, MessageSource.Conversion, true, true));
            }

            return appendedResult;
        }

        /// <summary>
        /// Gets the passive decompositions.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="tempAddressToMerge">The temporary address to merge.</param>
        /// <returns></returns>
        private static Dictionary<string, IEnumerable<int>> GetPassiveDecompositions(IEnumerable<LadderConversionResult> results, IEnumerable<string> tempAddressToMerge)
        {
            // First pass: maps each address to the Order of every decomposition that reads it as a
            // normally open contact. Each value is a deferred query over that iteration's own list
            // and is evaluated when read below.
            var readersByAddress = new Dictionary<string, IEnumerable<int>>();

            foreach (var tempAddress in tempAddressToMerge)
            {
                var impactedResult = results.Where(d => d.LadderEntities.Any(l => l.ElementType == ProgramElementTypes.NormallyOpenContact && l.Descriptor == tempAddress));

                // Init structure
                var simpleDecompositions = new List<SimpleLadderDecomposition>();
                for (var i = 0; i < results.Count(); i++)
                {
                    simpleDecompositions.Add(new SimpleLadderDecomposition(results.ElementAt(i).LadderEntities.ToList(), i));
                }

                // Get Simple Decomposition impacted by the current temp address
                var decomp = simpleDecompositions.Where(d => d.LadderEntities.Any(l => l.ElementType == ProgramElementTypes.NormallyOpenContact && l.Descriptor == tempAddress));

                //Save index 
                readersByAddress.Add(tempAddress, decomp.Select(i => i.Order));
            }

            /// Storing all the decompositios we need to get
            var passiveDecompositions = new Dictionary<string, IEnumerable<int>>();

            // Second pass: for each address, collects the readers of every address that shares a
            // reader with it, then drops its own readers. If A is read by {0,2} and B by {2,3},
            // the result is A → {3} and B → {0}. An address that shares no reader maps to an empty
            // list.
            foreach (var tempAddressStore in readersByAddress)
            {
                var tempAddress = tempAddressStore.Key;

                var decomps = tempAddressStore.Value;

                var decompCopy = new List<int>();

                foreach (var decompToAdd in decomps)
                {
                    foreach (var otherDecomposition in readersByAddress)
                    {
                        if (otherDecomposition.Value.Contains(decompToAdd))
                        {
                            decompCopy.AddRange(otherDecomposition.Value);
                        }
                    }
                }

                // Except already yields distinct elements, so each neighbouring decomposition
                // appears once.
                decompCopy = decompCopy.Except(decomps).Distinct().ToList();

                passiveDecompositions.Add(tempAddress, decompCopy);
            }

            return passiveDecompositions;
        }

        #endregion AppendLocalLadderConversionResult
    }
}
