/*
 * Tracks, for one function block type, the index of the last used block whose usages include the
 * user-logic usage, and reports changes to that index. The index is recomputed once in Subscribe
 * and again each time the program usages service raises an apply event marked as changed. When it
 * moves while no controller is connected, NeedToRecompute is raised with the signed difference.
 * CommitLastIndexes records the current state as the controller's state, and InstanceIndexModified
 * later compares the block list against that record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock
{
    /// <summary>
    /// Class used to monitor usage of plc object.
    /// </summary>
    public class FunctionBlockUsagesMap : IFunctionBlockUsagesMap
    {
        /// <summary>
        /// The last index used in the program
        /// </summary>
        public int LastIndexUsedInProgram { get; set; }
        /// <summary>
        /// The last index used in the instance
        /// </summary>
        public int LastIndexUsedInInstance { get; set; }
        /// <summary>
        /// The last program index used in plc
        /// </summary>
        public int LastProgramIndexInPlc { get; private set; }
        /// <summary>
        /// The last instance index used in PLC
        /// </summary>
        public int LastInstanceIndexInPlc { get; private set; }

        /// <summary>
        /// Stored at construction; nothing in this class reads it.
        /// </summary>
        public ProgramElementTypes FunctionBlockType { get; private set; }

        private readonly IProgramUsagesService _programUsagesService;
        /// <summary>
        /// Enumerated again on every query, so "last" always means last in enumeration order, not
        /// the highest Index.
        /// </summary>
        private readonly IEnumerable<BasePlcObject> _functionBlocks;


        public FunctionBlockUsagesMap(ProgramElementTypes functionBlockType, IEnumerable<BasePlcObject> functionBlocks)
        {
            _functionBlocks = functionBlocks;
            // Resolved through the service locator at construction, so the locator must be
            // configured before any map is created.
            _programUsagesService = ServiceLocator.Current.GetInstance<IProgramUsagesService>();
            FunctionBlockType = functionBlockType;
            // -1 stands for "no block found"; a first computation that finds a block at index 3
            // therefore yields a difference of 4.
            LastIndexUsedInProgram = -1;
            LastIndexUsedInInstance = -1;
        }

        public event EventHandler<NeedToRecomputeEventArgs> NeedToRecompute;

        public void Subscribe()
        {
            _programUsagesService.ApplyEventHandler += OnProgramUsagesServiceApplyEventHandler;
            // Computes immediately, so handlers attached to NeedToRecompute before Subscribe can
            // be called from inside it.
            ManageNewUsages();
        }

        public void Unsubscribe()
        {
            _programUsagesService.ApplyEventHandler -= OnProgramUsagesServiceApplyEventHandler;
            // Resetting to -1 makes the next Subscribe measure its difference from the "none"
            // state again.
            LastIndexUsedInProgram = -1;
            LastIndexUsedInInstance = -1;
        }

        public BasePlcObject GetPlcObject(int instanceIndex)
        {
            // Returns null when no block has this index; SingleOrDefault throws if two blocks
            // share it.
            return _functionBlocks.SingleOrDefault(fb => fb.Index == instanceIndex);
        }

        public void CommitLastIndexes()
        {
            LastProgramIndexInPlc = LastIndexUsedInProgram;
            // Unlike ManageNewUsages, this takes the last used block whatever its usages are.
            BasePlcObject lastObject = _functionBlocks.Where(fb => fb.Used).LastOrDefault();

            LastInstanceIndexInPlc = lastObject != null ? lastObject.Index : -1;
        }

        /// <summary>
        /// Is used to determine if some FBs has been moved in the controller lists
        /// </summary>
        public bool InstanceIndexModified()
        {
            // When both committed values are equal, returns false without looking at the current
            // list.
            if (LastInstanceIndexInPlc == LastProgramIndexInPlc)
            {
                return false;
            }
            BasePlcObject lastObject = _functionBlocks.Where(fb => fb.Used).LastOrDefault();
            // Example: committed instance index 5 and last used block now at 3 gives true; no used
            // block compares as -1.
            return LastInstanceIndexInPlc != (lastObject != null ? lastObject.Index : -1);
        }

        private void OnProgramUsagesServiceApplyEventHandler(object sender, ApplyUsageEventArgs e)
        {
            // Apply events without changes leave the indexes untouched.
            if (e.IsChanged)
            {
                ManageNewUsages();
            }
        }

        private void ManageNewUsages()
        {
            // Last used block, in enumeration order, whose usages list contains the localized
            // user-logic usage string.
            BasePlcObject lastOutOfProgramFunctionBlock = _functionBlocks.Where(fb => fb.Used).LastOrDefault(fb => fb.Usages.Contains(LocalizationResources.UserLogicUsage));
            int diff = UpdateLastIndex(lastOutOfProgramFunctionBlock != null ? lastOutOfProgramFunctionBlock.Index : -1);
            // The instance index is copied from the program index whether or not it changed.
            LastIndexUsedInInstance = LastIndexUsedInProgram;

            // Raised only when the index moved, no controller is connected and a handler is
            // attached; going from 4 to 2 sends -2.
            if (diff != 0 && !ConnectionPollingService.Instance.IsConnected && NeedToRecompute != null)
                NeedToRecompute(this, new NeedToRecomputeEventArgs(diff));
        }

        private int UpdateLastIndex(int newValue)
        {
            // Positive when the index grew, negative when it shrank; from -1 to 3 the difference
            // is 4.
            int diff = newValue - LastIndexUsedInProgram;
            if (diff != 0)
            {
                LastIndexUsedInProgram = newValue;
            }
            return diff;
        }

    }
}
