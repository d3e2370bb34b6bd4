/*
 * Collects, during an upload, the temporary operand addresses found in each kind of program unit
 * (UDFB, UDF, master and free, fast) and the ids of rungs that hold several function blocks, then
 * turns them into a memory-word allocation adjustment. The four Register…TempAddress methods and
 * RegisterRungWithMultiFunctionBlocks must run before EvaluateMemoryWordAllocation, because
 * evaluation reads only what has been registered. Evaluation takes one of two paths, chosen by
 * Supports.SupportsMultiOpRanges. On the first, the parser engine's online-range flags decide
 * which whole bound spans are subtracted from the forced count. On the second, the highest memory
 * word reached through each address list sets the forced count and tells the engine which ranges
 * apply. Dispose resets the index of every user function POU in the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload
{
    /// <summary>
    /// Implements IDisposable, but Dispose releases nothing it owns; it only resets PouIndex on the
    /// project's user function POUs.
    /// </summary>
    public class MultiOperandInstructionsUpload : IMultiOperandInstructionsUpload, IDisposable
    {
        #region Fields

        /// <summary>
        /// Evaluation reads ManagementLevel to pick bounds and changes
        /// SoftwareConfiguration.MemoryWordsMemoryAllocation in place, so every change is visible
        /// through this descriptor.
        /// </summary>
        private readonly ProjectDescriptor _projectDescriptor;
        /// <summary>
        /// Each of the four address lists is kept free of duplicates by its Register method and
        /// read only by the matching GetLastMemoryWordUsedAsTempAddressUpload… helper.
        /// </summary>
        private readonly List<string> _uploadAddressObjectsUdfbPou;
        private readonly List<string> _uploadAddressObjectsUdfPou;
        private readonly List<string> _uploadAddressObjectsForMastAndFreePou;
        private readonly List<string> _uploadTempAddressForFastPou;
        /// <summary>
        /// Unlike the address lists, this list keeps duplicates. Evaluation only tests it with
        /// Any(), but UnregisterAllRungWithMultiFbs sends one call to the engine for each stored
        /// entry.
        /// </summary>
        private readonly List<Guid> _multiFbsRungIds;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// All lists start empty, so evaluating before any registration finds no ranges on either
        /// path.
        /// </summary>
        public MultiOperandInstructionsUpload(ProjectDescriptor projectDescriptor)
        {
            _projectDescriptor = projectDescriptor;
            _uploadAddressObjectsUdfbPou = new List<string>();
            _uploadAddressObjectsUdfPou = new List<string>();
            _uploadAddressObjectsForMastAndFreePou = new List<string>();
            _uploadTempAddressForFastPou = new List<string>();
            _multiFbsRungIds = new List<Guid>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Duplicates are skipped with List.Contains, which costs a linear scan per address.
        /// First-registration order is kept, and repeated calls add to what earlier calls stored.
        /// </summary>
        public void RegisterTempAddressForUdfbPou(IEnumerable<string> tempAddresses)
        {
            foreach (string tempAddress in tempAddresses)
            {
                if (!_uploadAddressObjectsUdfbPou.Contains(tempAddress))
                    _uploadAddressObjectsUdfbPou.Add(tempAddress);
            }
        }

        /// <summary>
        /// Same de-duplicating merge as the UDFB variant, feeding the UDF list.
        /// </summary>
        public void RegisterTempAddressForUdfPou(IEnumerable<string> tempAddresses)
        {
            foreach (string tempAddress in tempAddresses)
            {
                if (!_uploadAddressObjectsUdfPou.Contains(tempAddress))
                    _uploadAddressObjectsUdfPou.Add(tempAddress);
            }
        }

        /// <summary>
        /// Same de-duplicating merge, feeding the master and free POU list.
        /// </summary>
        public void RegisterTempAddressForMastAndFreePou(IEnumerable<string> tempAddresses)
        {
            foreach (string tempAddress in tempAddresses)
            {
                if (!_uploadAddressObjectsForMastAndFreePou.Contains(tempAddress))
                    _uploadAddressObjectsForMastAndFreePou.Add(tempAddress);
            }
        }

        /// <summary>
        /// Same de-duplicating merge, feeding the fast POU list.
        /// </summary>
        public void RegisterTempAddressForFastPou(IEnumerable<string> tempAddresses)
        {
            foreach (string tempAddress in tempAddresses)
            {
                if (!_uploadTempAddressForFastPou.Contains(tempAddress))
                    _uploadTempAddressForFastPou.Add(tempAddress);
            }
        }

        /// <summary>
        /// Records the rung locally so evaluation can see it, then forwards it to the parser
        /// engine. The engine is resolved through ServiceLocator.Current on every call, so a
        /// locator must be configured first.
        /// </summary>
        public void RegisterRungWithMultiFunctionBlocks(Guid rungId)
        {
            _multiFbsRungIds.Add(rungId);
            ServiceLocator.Current.GetInstance<IInstructionParserEngine>().RegisterMultiFbRungFromUpload(rungId);
        }

        /// <summary>
        /// Tells the engine to drop each stored rung but does not clear _multiFbsRungIds. A later
        /// evaluation still treats those rungs as present, and a second call sends them to the
        /// engine again.
        /// </summary>
        public void UnregisterAllRungWithMultiFbs()
        {
            foreach (Guid rungId in _multiFbsRungIds)
            {
                ServiceLocator.Current.GetInstance<IInstructionParserEngine>().
                    UnregisterAllRungWithMultiFbs(rungId);
            }
        }

        /// <summary>
        /// Returns true when any multi-operand range or multi-FB rung applies. Only when the
        /// allocation mode is Forced does it change ForcedCount, calling SetDeepClean after each
        /// change. The PlcObjects instance is used only on the non-range path and is disposed when
        /// the method returns.
        /// </summary>
        public bool EvaluateMemoryWordAllocation(IInternalParserEngine instructionParserEngine)
        {
            bool result = false;
            // Read once up front, so the mode seen by every branch below is the mode at entry.
            bool isForced = _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.Allocation ==
                            AllocationModeEnum.Forced;
            using (PlcObjects plcObjects = new PlcObjects(_projectDescriptor, null))
            {
                // On this path the engine's flags decide everything, and the registered address
                // lists are not consulted at all.
                if (Supports.SupportsMultiOpRanges(_projectDescriptor.ManagementLevel))
                {
                    // The range checks below are independent, so several can match in one call;
                    // each one then subtracts its own span.
                    if (instructionParserEngine.MultiOperandRanges.MultiOperandInMastAndFreePouRangeAllowedOnline)
                    {
                        if (isForced)
                        {
                            int startMastAndFree = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.Mast].Key;
                            int endMastAndFree = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.Mast].Value;
                            // The span is inclusive. For example, with a Key of 100 and a Value of
                            // 149, the count drops by 149 - 100 + 1 = 50.
                            int forcedValue = endMastAndFree - startMastAndFree + 1;

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount -=
                                forcedValue;
                            // Deep clean follows each individual subtraction, not just the last
                            // one.
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        // Set even when the mode is not Forced: the result reports that a range
                        // applies, not that the count changed.
                        result = true;
                    }
                    if (instructionParserEngine.MultiOperandRanges.MultiOperandInFastPouRangeAllowedOnline)
                    {
                        if (isForced)
                        {
                            int startFast = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.FastPou].Key;
                            int endFast = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.FastPou]. Value;
                            // Inclusive span of the fast POU bounds, subtracted the same way as
                            // the master span above.
                            int forcedValue = endFast - startFast + 1;

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount -=
                                forcedValue;

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        result = true;
                    }
                    if (instructionParserEngine.MultiOperandRanges.MultiOperandInUdfPouRangeAllowedOnline)
                    {
                        if (isForced)
                        {
                            int startUdf = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.PouFunction].Key;
                            int endUdf = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.PouFunction].Value;
                            // Inclusive span of the user function bounds.
                            int forcedValue = endUdf - startUdf + 1;

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount -=
                                forcedValue;

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        result = true;
                    }
                    if (instructionParserEngine.MultiOperandRanges.MultiOperandInUdfbPouRangeAllowedOnline)
                    {
                        if (isForced)
                        {
                            int startUdfb = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.PouFunctionBlock].Key;
                            int endUdfb = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.PouFunctionBlock].Value;
                            // Inclusive span of the user function block bounds.
                            int forcedValue = endUdfb - startUdfb + 1;

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount -=
                                forcedValue;
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        result = true;
                    }

                    // Multi-FB rung space is sized from MultiFbBounds, a per-level map from an
                    // integer key to a start/end pair, rather than from MultiOperandBounds.
                    if (instructionParserEngine.MultiOperandRanges.MultiFbAllowedOnline)
                    {
                        if (isForced)
                        {
                            // The span runs from the Key of the entry with the largest map key to
                            // the Value of the entry with the smallest map key. For example, if
                            // entry max has Key 190 and entry min has Value 209, then
                            // forcedValueRung is 209 - 190 + 1 = 20.
                            int startMin = MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.
                                ManagementLevel].Keys.Min();
                            int endMax = MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.
                                ManagementLevel].Keys.Max();
                            int startMultiFbRung = MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.
                                ManagementLevel][endMax].Key;
                            int endMultiFbRung = MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.
                                ManagementLevel][startMin].Value;
                            int forcedValueRung = endMultiFbRung - startMultiFbRung + 1;

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount -=
                                forcedValueRung;

                            // When the level does not report
                            // Supports.FixesMemoryAllocationForcedBug, the span is subtracted a
                            // second time. This happens only if at least one multi-FB rung was
                            // registered and an earlier range in this call already set result.
                            if (!Supports.FixesMemoryAllocationForcedBug(_projectDescriptor.ManagementLevel))
                            {
                                if (_multiFbsRungIds.Any())
                                {
                                    if (result)
                                        _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount -=
                                            forcedValueRung;
                                }
                            }

                            // A single deep clean covers both possible subtractions of the
                            // multi-FB span.
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        // Marks that the multi-FB space applies, whether or not the mode is
                        // Forced.
                        result = true;
                    }
                }
                else
                {
                    // On this path, each unit kind is judged by the highest-index memory word its
                    // registered addresses reach; null means none were reached.
                    MemoryWord tempMastAndFree =
                        GetLastMemoryWordUsedAsTempAddressUploadForMastAndFreePou(plcObjects);
                    if (tempMastAndFree != null)
                    {
                        if (isForced)
                        {
                            // Unlike the range path, ForcedCount is overwritten, not decreased.
                            // For example, a last word at index 120 with a bound Value of 100
                            // gives 20, or 21 when SupportsMultiOpComp holds.
                            int startFrom = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.Mast].Value;
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount =
                                tempMastAndFree.Index - startFrom;
                            if (Supports.SupportsMultiOpComp(_projectDescriptor.ManagementLevel))
                            {
                                _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.
                                    ForcedCount += 1;
                            }

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        result = true;
                    }

                    // Each later block also overwrites ForcedCount. When several kinds find a
                    // word, the last non-null one in the order master/free, fast, UDF, UDFB
                    // decides the final count.
                    MemoryWord tempFast = GetLastMemoryWordUsedAsTempAddressUploadForFastPou(plcObjects);
                    if (tempFast != null)
                    {
                        if (isForced)
                        {
                            int startFrom = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.FastPou].Value;
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount =
                                tempFast.Index - startFrom;
                            if (Supports.SupportsMultiOpComp(_projectDescriptor.ManagementLevel))
                            {
                                _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.
                                    ForcedCount += 1;
                            }

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        result = true;
                    }

                    // Same overwrite rule, using the PouFunction bound Value as the base.
                    MemoryWord tempUdf = GetLastMemoryWordUsedAsTempAddressUploadForUdfPou(plcObjects);
                    if (tempUdf != null)
                    {
                        if (isForced)
                        {
                            int startFrom = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.PouFunction].Value;
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount =
                                tempUdf.Index - startFrom;
                            if (Supports.SupportsMultiOpComp(_projectDescriptor.ManagementLevel))
                            {
                                _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.
                                    ForcedCount += 1;
                            }

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        result = true;
                    }

                    // Same overwrite rule, using the PouFunctionBlock bound Value. If present,
                    // this block runs last and its value is the one that stays.
                    MemoryWord tempUdfb =
                        GetLastMemoryWordUsedAsTempAddressUploadForUdfbPou(plcObjects);
                    if (tempUdfb != null)
                    {
                        if (isForced)
                        {
                            int startFrom = MultiOperandHelper.
                                MultiOperandBounds[_projectDescriptor.ManagementLevel]
                                [IlLadderPouType.PouFunctionBlock].Value;
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount =
                                tempUdfb.Index - startFrom;

                            if (Supports.SupportsMultiOpComp(_projectDescriptor.ManagementLevel))
                            {
                                _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.
                                    ForcedCount += 1;
                            }

                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        result = true;
                    }

                    // Reached with result false only when none of the four lists led to a memory
                    // word. Registered multi-FB rungs then reduce a forced count by one instead of
                    // setting it.
                    if (!result && _multiFbsRungIds.Any())
                    {
                        if (isForced)
                        {
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount -= 1;
                            _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.SetDeepClean();
                        }
                        result = true;
                    }

                    // Slot order is UDFB, UDF, fast, master/free, multi-FB rungs, which is the
                    // reverse of the evaluation order above. Reordering the literal changes which
                    // flag each slot carries.
                    bool[] ranges = new bool[]
                                        {
                                            !(tempUdfb == null),
                                            !(tempUdf == null),
                                            !(tempFast == null),
                                            !(tempMastAndFree == null),
                                            _multiFbsRungIds.Any()
                                        };

                    // The engine receives the upload-derived flags only on this path; on the range
                    // path its own flags were the input.
                    instructionParserEngine.MultiOperandRanges.EvaluateRangesFromUpload(ranges);
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves each registered address to a PLC object and expands it with
        /// GetSimpleOperandAddressUsed into the simple operand addresses it occupies. It then
        /// resolves those addresses, collects the distinct objects, and returns the memory word
        /// with the highest Index, or null if none are memory words.
        /// </summary>
        private MemoryWord GetLastMemoryWordUsedAsTempAddressUploadForUdfbPou(PlcObjects plcObjects)
        {
            var budgetObjects = new List<BasePlcObject>();
            IEnumerable<BasePlcObject> nonBudgetObjects =
                _uploadAddressObjectsUdfbPou.Select(address => plcObjects.GetPlcObject(address, false, true));
            foreach (BasePlcObject plcObject in nonBudgetObjects)
            {
                foreach (
                    string objectAddress in MultiOperandHelper.GetSimpleOperandAddressUsed(plcObject.Address, true))
                {
                    BasePlcObject budgetedPlcObject = plcObjects.GetPlcObject(objectAddress, false, true);
                    // De-duplication uses List.Contains on the resolved objects, so the cost grows
                    // with the square of the number of distinct operands.
                    if (!budgetObjects.Contains(budgetedPlcObject))
                        budgetObjects.Add(budgetedPlcObject);
                }
            }
            {
                List<MemoryWord> memoryWords = budgetObjects.OfType<MemoryWord>().ToList();
                // Sorting by Index and taking Last yields the maximum; OrderBy is stable, so among
                // equal indexes the last one collected wins.
                return memoryWords.Any() ? memoryWords.OrderBy(mw => mw.Index).Last() : null;
            }
        }

        /// <summary>
        /// Same expansion and maximum search as the UDFB helper, over the UDF address list.
        /// </summary>
        private MemoryWord GetLastMemoryWordUsedAsTempAddressUploadForUdfPou(PlcObjects plcObjects)
        {
            var budgetObjects = new List<BasePlcObject>();
            IEnumerable<BasePlcObject> nonBudgetObjects =
                _uploadAddressObjectsUdfPou.Select(address => plcObjects.GetPlcObject(address, false, true));
            foreach (BasePlcObject plcObject in nonBudgetObjects)
            {
                foreach (
                    string objectAddress in MultiOperandHelper.GetSimpleOperandAddressUsed(plcObject.Address, true))
                {
                    BasePlcObject budgetedPlcObject = plcObjects.GetPlcObject(objectAddress, false, true);
                    if (!budgetObjects.Contains(budgetedPlcObject))
                        budgetObjects.Add(budgetedPlcObject);
                }
            }
            {
                List<MemoryWord> memoryWords = budgetObjects.OfType<MemoryWord>().ToList();
                return memoryWords.Any() ? memoryWords.OrderBy(mw => mw.Index).Last() : null;
            }
        }

        /// <summary>
        /// Same expansion and maximum search, over the master and free POU address list.
        /// </summary>
        private MemoryWord GetLastMemoryWordUsedAsTempAddressUploadForMastAndFreePou(PlcObjects plcObjects)
        {
            var budgetObjects = new List<BasePlcObject>();
            IEnumerable<BasePlcObject> nonBudgetObjects =
                _uploadAddressObjectsForMastAndFreePou.Select(address => plcObjects.GetPlcObject(address, false, true));
            foreach (BasePlcObject plcObject in nonBudgetObjects)
            {
                foreach (
                    string objectAddress in MultiOperandHelper.GetSimpleOperandAddressUsed(plcObject.Address, true))
                {
                    BasePlcObject budgetedPlcObject = plcObjects.GetPlcObject(objectAddress, false, true);
                    if (!budgetObjects.Contains(budgetedPlcObject))
                        budgetObjects.Add(budgetedPlcObject);
                }
            }
            {
                List<MemoryWord> memoryWords = budgetObjects.OfType<MemoryWord>().ToList();
                return memoryWords.Any() ? memoryWords.OrderBy(mw => mw.Index).Last() : null;
            }
        }

        /// <summary>
        /// Same expansion and maximum search, over the fast POU address list.
        /// </summary>
        private MemoryWord GetLastMemoryWordUsedAsTempAddressUploadForFastPou(PlcObjects plcObjects)
        {
            var budgetObjects = new List<BasePlcObject>();
            IEnumerable<BasePlcObject> nonBudgetObjects =
                _uploadTempAddressForFastPou.Select(address => plcObjects.GetPlcObject(address, false, true));
            foreach (BasePlcObject plcObject in nonBudgetObjects)
            {
                foreach (
                    string objectAddress in MultiOperandHelper.GetSimpleOperandAddressUsed(plcObject.Address, true))
                {
                    BasePlcObject budgetedPlcObject = plcObjects.GetPlcObject(objectAddress, false, true);
                    if (!budgetObjects.Contains(budgetedPlcObject))
                        budgetObjects.Add(budgetedPlcObject);
                }
            }
            {
                List<MemoryWord> memoryWords = budgetObjects.OfType<MemoryWord>().ToList();
                return memoryWords.Any() ? memoryWords.OrderBy(mw => mw.Index).Last() : null;
            }
        }



        /// <summary>
        /// Resets PouIndex to -1 on every user function POU in the project. The address lists and
        /// any rungs registered with the engine are left as they are.
        /// </summary>
        public void Dispose()
        {
            foreach (UserFunctionPou userFunctionPou in _projectDescriptor.SoftwareConfiguration.UserFunctionPous)
            {
                userFunctionPou.PouIndex = -1;
            }
        }
        #endregion Methods
    }
}
