/*
 * Tracks which descriptors the program logic uses, keeping one RungControllerUsages record per
 * rung and matching records to rungs by rung entity id. Ladder element and instruction line view
 * models register against their parent rung. A record is created on the first registration and
 * dropped once nothing is registered in it. Each Update method asks the rung record for an old/new
 * descriptor diff. When the diff has changed, the service may push it to the context's PlcObjects
 * through UseDescriptor, touching only descriptors that no other entity still uses, and then
 * stores the diff in the record. Clean/Initialize and Suspend/Resume act on the whole program:
 * they mark or unmark every stored descriptor and detach or reattach the memory and constant
 * objects that track equivalent usage.
 */
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Usages
{
    /// <summary>
    /// Program Usages Service
    /// </summary>
    public class ProgramUsagesService : IProgramUsagesService
    {
        #region Private Attributes
        /// <summary>
        /// Supplies both the PLC object table that usage marks are written to and the current
        /// project whose memory and constant collections feed AllEqUsedSupportObjects.
        /// </summary>
        private readonly ISoMachineBasicContext _soMachineBasicContext;
        /// <summary>
        /// Holds at most one record per rung, because a record is added only after the lookup by
        /// rung entity id returns null. Every program-wide descriptor query is the union over this
        /// list.
        /// </summary>
        private readonly List<RungControllerUsages> _rungControllersUsages;
        /// <summary>
        /// While true, Update methods still compute and store diffs but skip ApplyUsagesDiff, so
        /// the PLC object table is left untouched until ResumeService re-marks everything from the
        /// stored lists.
        /// </summary>
        private bool _suspendUsagesUpdate;
        #endregion

        #region Public events
        /// <summary>
        /// Raised in pairs around each applied diff: first with false before any UseDescriptor
        /// call, then with true after all of them.
        /// </summary>
        public event EventHandler<ApplyUsageEventArgs> ApplyEventHandler;
        #endregion

        #region Constructor
        public ProgramUsagesService(ISoMachineBasicContext soMachineBasicContext)
        {
            // The context is kept as given and used on every call, so it must be set before any
            // register, update or initialize call.
            _soMachineBasicContext = soMachineBasicContext;
            _rungControllersUsages = new List<RungControllerUsages>();
            _suspendUsagesUpdate = false;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Register a ladder element view model
        /// </summary>
        /// <param name="ladderElementViewModel">ladderElementViewModel</param>
        public void RegisterLadderElementViewModel(LadderElementViewModel ladderElementViewModel)
        {
            var rungControllerUsage = GetRungControllerUsages(ladderElementViewModel.ParentRung);
            if (rungControllerUsage == null)
            {
                // The record receives this service and the context so it can be built for the rung
                // on the first element registered there.
                rungControllerUsage = new RungControllerUsages(this, _soMachineBasicContext, ladderElementViewModel.ParentRung);
                _rungControllersUsages.Add(rungControllerUsage);
            }
            rungControllerUsage.RegisterLadderElementViewModel(ladderElementViewModel);
        }

        /// <summary>
        /// Unregister a ladder element view model
        /// </summary>
        /// <param name="ladderElementViewModel">ladderElementViewModel</param>
        public void UnregisterLadderElementViewModel(LadderElementViewModel ladderElementViewModel)
        {
            // No null check here: unregistering an element whose rung was never registered makes
            // rungControllerUsage null and the next line throws NullReferenceException.
            var rungControllerUsage = GetRungControllerUsages(ladderElementViewModel.ParentRung);
            rungControllerUsage.UnregisterLadderElementViewModel(ladderElementViewModel);
            // Dropping an empty record keeps it out of the program-wide unions, so descriptors of
            // a deleted rung stop counting as used.
            if (!rungControllerUsage.HasRegisteredItems)
            {
                _rungControllersUsages.Remove(rungControllerUsage);
            }
        }

        /// <summary>
        /// Register a CLs element view model
        /// </summary>
        /// <param name="instructionLineViewModel">instructionLineViewModel</param>
        public void RegisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel)
        {
            // Same lazy creation as the ladder path. Ladder elements and IL lines of the same rung
            // share one record because both look it up by the rung's entity id.
            var rungControllerUsage = GetRungControllerUsages(instructionLineViewModel.ParentRung);
            if (rungControllerUsage == null)
            {
                rungControllerUsage = new RungControllerUsages(this, _soMachineBasicContext, instructionLineViewModel.ParentRung);
                _rungControllersUsages.Add(rungControllerUsage);
            }
            rungControllerUsage.RegisterInstructionLineViewModel(instructionLineViewModel);
        }

        /// <summary>
        /// Unregister a CLs element view model
        /// </summary>
        /// <param name="instructionLineViewModel">instructionLineViewModel</param>
        public void UnregisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel)
        {
            // Like the ladder variant, this assumes the rung was registered earlier; otherwise the
            // next line throws NullReferenceException.
            var rungControllerUsage = GetRungControllerUsages(instructionLineViewModel.ParentRung);
            rungControllerUsage.UnregisterInstructionLineViewModel(instructionLineViewModel);
            if (!rungControllerUsage.HasRegisteredItems)
            {
                _rungControllersUsages.Remove(rungControllerUsage);
            }
        }

        /// <summary>
        /// Clean the service before close a project
        /// </summary>
        public void CleanService()
        {
            // Equivalent-usage links are dropped first. The stored lists are then used to unmark
            // descriptors before they are cleared, because clearing them first would leave nothing
            // to unmark.
            foreach (EqUsedSupportObject plcObject in AllEqUsedSupportObjects)
            {
                plcObject.UnregisterAll();
            }
            ClearUsedAndEqUsedDescriptors();
        }

        /// <summary>
        /// Initialize the service after open a project
        /// </summary>
        public void InitializeService()
        {
            // Marks every stored descriptor first. Then, for each memory or constant object, it
            // registers the PLC objects at all addresses DescriptorUsageHelper reports as
            // equivalent to that object's address.
            InitializeUsedAndEqUsedDescriptors();
            IEnumerable<string> equivalentDescriptors;
            foreach (EqUsedSupportObject plcObject in AllEqUsedSupportObjects)
            {
                equivalentDescriptors = DescriptorUsageHelper.GetEquivalentDescriptors(plcObject.Address);
                foreach (string descriptor in equivalentDescriptors)
                {
                    // Runs once per equivalent descriptor. An object whose address has no
                    // equivalents gets no registrations.
                    plcObject.Register(_soMachineBasicContext.PlcObjects.GetPlcObject(descriptor, false, true));
                }
            }
        }

        /// <summary>
        /// Suspend the current service
        /// </summary>
        public void SuspendService()
        {
            // Detaches equivalent-usage tracking, then unmarks all descriptors. The rung records
            // keep their lists, so ResumeService can restore exactly the same marks.
            foreach (EqUsedSupportObject plcObject in AllEqUsedSupportObjects)
            {
                plcObject.UnSubscribe();
            }
            foreach (string descriptor in GetAllDescriptorUsedInProgram())
            {
                _soMachineBasicContext.PlcObjects.UseDescriptor(descriptor, LocalizationResources.UserLogicUsage, false);
            }
            // The flag is set last, after the unmarking, so updates made from now on are only
            // stored.
            _suspendUsagesUpdate = true;
        }

        /// <summary>
        /// Resume the current service
        /// </summary>
        public void ResumeService()
        {
            // The flag is cleared before re-marking. Diffs stored while suspended are already in
            // the rung lists, so they are marked together with the older ones.
            _suspendUsagesUpdate = false;
            InitializeUsedAndEqUsedDescriptors();
            foreach (EqUsedSupportObject plcObject in AllEqUsedSupportObjects)
            {
                plcObject.Subscribe();
            }
        }

        /// <summary>
        /// Update descriptors usages
        /// </summary>
        /// <param name="ladderBinaryInstructionViewModel"></param>
        /// <param name="newBinaryInstructions"></param>
        /// <param name="hasTempMemories"></param>
        public void UpdateMultiOperandBinaryInstructionsUsages(LadderBinaryInstructionViewModel ladderBinaryInstructionViewModel,
            List<BinaryInstruction> newBinaryInstructions, bool hasTempMemories = true)
        {
            // A rung that never had an element registered has no record, so the update throws
            // InvalidOperationException instead of creating one.
            var rungControllerUsages = GetRungControllerUsages(ladderBinaryInstructionViewModel.ParentRung);
            if (rungControllerUsages == null)
            {
                throw new InvalidOperationException();
            }
            // The record compares what it has stored for this element with the descriptors the new
            // binary instructions yield. hasTempMemories is passed through to that comparison.
            var ilLadderOldAndNewDescriptors = rungControllerUsages.GetDescriptorsDiff(ladderBinaryInstructionViewModel,
                newBinaryInstructions, hasTempMemories);
            if (ilLadderOldAndNewDescriptors.HasChanged)
            {
                // Ladder elements apply their diff only while the rung shows ladder, and the IL
                // variants only while it does not. For any rung, only the representation on screen
                // changes the PLC object table, and the other side just stores its diff.
                if (!_suspendUsagesUpdate && ladderBinaryInstructionViewModel.ParentRung.IsLadderSelected)
                {
                    ApplyUsagesDiff(ladderBinaryInstructionViewModel.Entity.Id, ilLadderOldAndNewDescriptors);
                }
                // Storing happens even when applying was skipped, so later Resume or Initialize
                // calls, which read the stored lists, reflect this change.
                rungControllerUsages.StoreLadderElementUsages(ladderBinaryInstructionViewModel, ilLadderOldAndNewDescriptors);
            }
        }

        /// <summary>
        /// Updates the usages for LadderViewModels.
        /// Handles FFB, FB and operate elements
        /// </summary>
        /// <param name="deviceBasedLadderElementViewModel"></param>
        /// <param name="newDescriptors"></param>
        public void UpdateDeviceBasedLadderElementViewModelUsages(DeviceBasedLadderElementViewModel
            deviceBasedLadderElementViewModel, IEnumerable<string> newDescriptors)
        {
            // Serves FFB, FB and operate elements through the common device-based base type. It
            // follows the same lookup, diff, apply and store sequence as the other ladder updates.
            var rungControllerUsages = GetRungControllerUsages(deviceBasedLadderElementViewModel.ParentRung);
            if (rungControllerUsages == null)
            {
                throw new InvalidOperationException();
            }
            // Here the new state is a plain descriptor list rather than binary instructions.
            var ilLadderOldAndNewDescriptors = rungControllerUsages.GetDescriptorsDiff(deviceBasedLadderElementViewModel, newDescriptors);
            if (ilLadderOldAndNewDescriptors.HasChanged)
            {
                if (!_suspendUsagesUpdate && deviceBasedLadderElementViewModel.ParentRung.IsLadderSelected)
                {
                    ApplyUsagesDiff(deviceBasedLadderElementViewModel.Entity.Id, ilLadderOldAndNewDescriptors);
                }
                rungControllerUsages.StoreLadderElementUsages(deviceBasedLadderElementViewModel, ilLadderOldAndNewDescriptors);
            }
        }

        /// <summary>
        /// Updates the usages for LadderJumpOrCallViewModels.
        /// </summary>
        /// <param name="ladderJumpOrCallViewModel"></param>
        /// <param name="newDescriptors"></param>
        public void UpdateLadderJumpOrCallViewModelUsages(LadderJumpOrCallViewModel
           ladderJumpOrCallViewModel, IEnumerable<string> newDescriptors)
        {
            // Same sequence for jump or call elements, including the exception when the rung has
            // no record.
            var rungControllerUsages = GetRungControllerUsages(ladderJumpOrCallViewModel.ParentRung);
            if (rungControllerUsages == null)
            {
                throw new InvalidOperationException();
            }
            var ilLadderOldAndNewDescriptors = rungControllerUsages.GetDescriptorsDiff(ladderJumpOrCallViewModel, newDescriptors);
            if (ilLadderOldAndNewDescriptors.HasChanged)
            {
                if (!_suspendUsagesUpdate && ladderJumpOrCallViewModel.ParentRung.IsLadderSelected)
                {
                    ApplyUsagesDiff(ladderJumpOrCallViewModel.Entity.Id, ilLadderOldAndNewDescriptors);
                }
                rungControllerUsages.StoreLadderElementUsages(ladderJumpOrCallViewModel, ilLadderOldAndNewDescriptors);
            }
        }

        /// <summary>
        /// Updates the usages for LadderLoopOrCondViewModels.
        /// </summary>
        /// <param name="ladderLoopOrCondViewModel"></param>
        /// <param name="newDescriptors"></param>
        public void UpdateLadderLoopOrCondViewModelUsages(LadderLoopOrConditionsViewModel
           ladderLoopOrCondViewModel, IEnumerable<string> newDescriptors)
        {
            // Same sequence for loop or condition elements.
            var rungControllerUsages = GetRungControllerUsages(ladderLoopOrCondViewModel.ParentRung);
            if (rungControllerUsages == null)
            {
                throw new InvalidOperationException();
            }
            var ilLadderOldAndNewDescriptors = rungControllerUsages.GetDescriptorsDiff(ladderLoopOrCondViewModel, newDescriptors);
            if (ilLadderOldAndNewDescriptors.HasChanged)
            {
                if (!_suspendUsagesUpdate && ladderLoopOrCondViewModel.ParentRung.IsLadderSelected)
                {
                    ApplyUsagesDiff(ladderLoopOrCondViewModel.Entity.Id, ilLadderOldAndNewDescriptors);
                }
                rungControllerUsages.StoreLadderElementUsages(ladderLoopOrCondViewModel, ilLadderOldAndNewDescriptors);
            }
        }


        /// <summary>
        /// Update descriptors usages
        /// </summary>
        /// <param name="instructionLineViewModel"></param>
        /// <param name="newBinaryInstructions"></param>
        /// <param name="hasTempMemories"></param>
        public void UpdateMultiOperandBinaryInstructionsUsages(InstructionLineViewModel instructionLineViewModel,
            List<BinaryInstruction> newBinaryInstructions, bool hasTempMemories = true)
        {
            // Same sequence as the ladder binary-instruction update, except that the entity id
            // comes from InstructionLineEntity.
            var rungControllerUsages = GetRungControllerUsages(instructionLineViewModel.ParentRung);
            if (rungControllerUsages == null)
            {
                throw new InvalidOperationException();
            }
            var ilLadderOldAndNewDescriptors = rungControllerUsages.GetDescriptorsDiff(instructionLineViewModel,
                newBinaryInstructions, hasTempMemories);
            if (ilLadderOldAndNewDescriptors.HasChanged)
            {
                // The condition is inverted from the ladder updates: IL line changes reach the PLC
                // object table only when the rung is not in ladder view.
                if (!_suspendUsagesUpdate && !instructionLineViewModel.ParentRung.IsLadderSelected)
                {
                    ApplyUsagesDiff(instructionLineViewModel.InstructionLineEntity.Id, ilLadderOldAndNewDescriptors);
                }
                // Stored with the IL-specific method, so the diff is kept against the instruction
                // line rather than a ladder element.
                rungControllerUsages.StoreInstructionLineViewModelUsages(instructionLineViewModel, ilLadderOldAndNewDescriptors);
            }
        }

        /// <summary>
        /// UPdate instructions usages
        /// </summary>
        /// <param name="instructionLineViewModel"></param>
        /// <param name="instruction"></param>
        public void UpdateInstructionsUsages(InstructionLineViewModel instructionLineViewModel, string instruction )
        {
            // The parser engine is fetched from the service locator on every call rather than held
            // by the service.
            var instructionParserEngine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>();
            if (instructionParserEngine.IsUpload && !string.IsNullOrEmpty(instruction))
            {
                // During an upload, a non-empty instruction that contains any multi-FB temp memory
                // address as a substring is ignored completely: nothing is diffed, applied or
                // stored for it.
                if (instructionParserEngine.GetMultiFbTempMemoryAddresses.Any(temp => instruction.Contains(temp)))//uplaod temp memory
                {
                    return;
                }
            }

            // A null or empty instruction skips the upload check and still gets diffed, so
            // clearing a line can remove its descriptors.
            var rungControllerUsages = GetRungControllerUsages(instructionLineViewModel.ParentRung);
            if (rungControllerUsages == null)
            {
                throw new InvalidOperationException();
            }
            // The record parses the single instruction text itself to find the new descriptors.
            var ilLadderOldAndNewDescriptors = rungControllerUsages.GetDescriptorsDiff(instructionLineViewModel,
               instruction);
            if (ilLadderOldAndNewDescriptors.HasChanged)
            {
                // Same rule as the IL binary-instruction update: apply only when not suspended and
                // the rung is not in ladder view.
                if (!_suspendUsagesUpdate && !instructionLineViewModel.ParentRung.IsLadderSelected)
                {
                    ApplyUsagesDiff(instructionLineViewModel.InstructionLineEntity.Id, ilLadderOldAndNewDescriptors);
                }
                rungControllerUsages.StoreInstructionLineViewModelUsages(instructionLineViewModel, ilLadderOldAndNewDescriptors);
            }
        }

        /// <summary>
        /// When a descriptor is dynamically modified 
        /// in the user defined funciton block and can
        /// thus become used in other programs and other rungs,
        /// and can break the logics validity (as process causes)
        /// </summary>
        /// <param name="udfInstanceAddresses">UDF instances addresses</param>
        public void UpdateUserDefineFunctionBlocksUsages(IEnumerable<string> udfInstanceAddresses, bool addUsage)
        {
            //Get all descriptors already used in program
            var allDescriptorsUsedInProgram = GetAllDescriptorUsedInProgram();

            //For each udf instance address used in program, add or remove the descriptor's usage.
            foreach (string udfInstanceAddress in udfInstanceAddresses)
            {
                // Only UDF instance addresses that some rung already uses are touched. For
                // example, if the addresses are A and B and only A appears in the program, only A
                // is marked (addUsage true) or unmarked (false).
                if (allDescriptorsUsedInProgram.Contains(udfInstanceAddress))
                {
                    _soMachineBasicContext.PlcObjects.UseDescriptor(udfInstanceAddress, LocalizationResources.UserLogicUsage,
                        addUsage);
                }
            }
        }

        /// <summary>
        /// Get Rung Controller descriptors
        /// </summary>
        /// <param name="rungController"></param>
        /// <returns></returns>
        public UsedAndEqUsedDescriptors GetRungControllerUsedAndEqUsedDescriptors(RungController rungController)
        {
            // Requires a registered rung, as the Update methods do. An unregistered rung throws
            // InvalidOperationException.
            var rungControllerUsages = GetRungControllerUsages(rungController);
            if (rungControllerUsages == null)
            {
                throw new InvalidOperationException();
            }
            // Wraps only the used descriptors of this one rung. Equivalent-usage data is not
            // passed in here.
            return new UsedAndEqUsedDescriptors(rungControllerUsages.GetRungControllerDescriptorsUsed());
        }

        /// <summary>
        /// Check the usage of a descriptor in the program
        /// </summary>
        /// <param name="address">New address of a descriptor</param>
        /// <returns>True if the address is used</returns>
        public bool IsUsedInProgram(string address)
        {
            // Rebuilds the program-wide union on every call, so the cost grows with the number of
            // rung records.
            return GetAllDescriptorUsedInProgram().Contains(address);
        }

        /// <summary>
        /// Return all descriptors used in the program
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllDescriptorUsedInProgram()
        {
            // The query is deferred. Each enumeration walks the current records again, and
            // Distinct makes a descriptor used in several rungs appear once.
            return _rungControllersUsages.SelectMany(r => r.GetRungControllerDescriptorsUsed()).Distinct();
        }

        /// <summary>
        /// Return all descriptors equ used in the program
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllDescriptorEquUsedInProgram()
        {
            // Same deferred union as above, over each record's equivalent-usage list.
            return _rungControllersUsages.SelectMany(r => r.GetRungControllerDescriptorsEqUsed()).Distinct();
        }

        /// <summary>
        /// Joins six collections of the current project: memory words, double words and floats, and
        /// constant words, double words and floats. Cast throws InvalidCastException if any element
        /// is not an EqUsedSupportObject.
        /// </summary>
        private IEnumerable<EqUsedSupportObject> AllEqUsedSupportObjects
        {
            get
            {
                // This reads CurrentProject on every enumeration, so it needs an open project and
                // always reflects its current objects.
                return _soMachineBasicContext.CurrentProject.SoftwareConfiguration.MemoryWords.Cast<EqUsedSupportObject>()
                      .Concat(_soMachineBasicContext.CurrentProject.SoftwareConfiguration.MemoryDoubleWords
                      .Cast<EqUsedSupportObject>())
                      .Concat(_soMachineBasicContext.CurrentProject.SoftwareConfiguration.MemoryFloats.Cast<EqUsedSupportObject>())
                      .Concat(_soMachineBasicContext.CurrentProject.SoftwareConfiguration.ConstantWords.Cast<EqUsedSupportObject>())
                      .Concat(_soMachineBasicContext.CurrentProject.SoftwareConfiguration.ConstantDoubleWords
                      .Cast<EqUsedSupportObject>())
                      .Concat(_soMachineBasicContext.CurrentProject.SoftwareConfiguration.ConstantMemoryFloats.Cast<EqUsedSupportObject>());

            }
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Clear the descriptors
        /// </summary>
        private void ClearUsedAndEqUsedDescriptors()
        {
            // Unmarks before clearing the lists, because the deferred query would return nothing
            // once the lists are empty.
            var allDescriptorsUsedInProgram = GetAllDescriptorUsedInProgram();
            foreach (string descriptor in allDescriptorsUsedInProgram)
            {
                _soMachineBasicContext.PlcObjects.UseDescriptor(descriptor, LocalizationResources.UserLogicUsage, false);
            }
            foreach (var rungController in _rungControllersUsages)
            {
                // Empties each record's lists but keeps the records themselves, so registered view
                // models remain attached to their rungs.
                rungController.ClearDescriptorsList();
            }
        }

        /// <summary>
        /// Initialize the descriptors
        /// </summary>
        private void InitializeUsedAndEqUsedDescriptors()
        {
            // Marks each distinct stored descriptor once. It does not register equivalent objects;
            // InitializeService does that afterwards.
            var allDescriptorsUsedInProgram = GetAllDescriptorUsedInProgram();
            foreach (string descriptor in allDescriptorsUsedInProgram)
            {
                _soMachineBasicContext.PlcObjects.UseDescriptor(descriptor, LocalizationResources.UserLogicUsage, true);
            }
        }

        /// <summary>
        /// Return rungcontrollersUsages associated with
        /// rung controller passed in parameter
        /// </summary>
        /// <param name="rungController"></param>
        /// <returns></returns>
        private RungControllerUsages GetRungControllerUsages(IRungController rungController)
        {
            // Returns null when no record matches the rung's entity id. Callers either create a
            // record, throw, or, in the unregister paths, dereference it directly.
            return _rungControllersUsages.FirstOrDefault(r => r.RungEntityId == rungController.Entity.Id);
        }

        /// <summary>
        /// Get all descriptors usage of program exept current entity
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        private IEnumerable<string> GetAllDescriptorUsedInProgramExceptCurrentEntity(Guid entityId)
        {
            // Gives the descriptors that other entities still use. This is what decides whether a
            // change to one entity may alter a descriptor's mark.
            return _rungControllersUsages.SelectMany(r => r.GetRungControllerDescriptorsUsedExceptCurrentEntity(entityId)).Distinct();
        }

        /// <summary>
        /// Get all descriptors equ used in program except current entity
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        private IEnumerable<string> GetAllDescriptorEquUsedInProgramExceptCurrentEntity(Guid entityId)
        {
            // Same exclusion as above, over equivalent-usage lists.
            return _rungControllersUsages.SelectMany(r => r.GetRungControllerDescriptorsEqUsedExceptCurrentEntity(entityId)).Distinct();
        }

        /// <summary>
        /// Apply used and eqused diff
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="descriptorsDiff"></param>
        private void ApplyUsagesDiff(Guid entityId, IlLadderOldAndNewDescriptors descriptorsDiff)
        {
            // The query is deferred, so it is re-evaluated on every Contains check in the remove
            // and add loops. It always reads the stored lists, which still hold the entity's old
            // state because storing happens after applying.
            var allDescriptorsUsedInProgramExceptCurrentEntity = GetAllDescriptorUsedInProgramExceptCurrentEntity(entityId);
            GetAllDescriptorEquUsedInProgramExceptCurrentEntity(entityId);
            if (ApplyEventHandler != null)
            {
                // Listeners see false before any usage is changed.
                ApplyEventHandler(this, new ApplyUsageEventArgs(false));
            }
            // Runs only inside the before/after event pair, so listeners can treat the changes as
            // one batch.
            AddAndRemoveUsagesIfNecessary(entityId,
                descriptorsDiff,
                allDescriptorsUsedInProgramExceptCurrentEntity);
            if (ApplyEventHandler != null)
            {
                // Listeners see true once all removals and additions are done.
                ApplyEventHandler(this, new ApplyUsageEventArgs(true));
            }
        }

        /// <summary>
        /// Add and remove usages if necessary
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="descriptorsDiff"></param>
        /// <param name="allDescriptorsUsedInProgramExceptCurrentEntity"></param>
        private void AddAndRemoveUsagesIfNecessary(Guid entityId, IlLadderOldAndNewDescriptors descriptorsDiff, IEnumerable<string>
            allDescriptorsUsedInProgramExceptCurrentEntity)
        {
            // Removals run before additions. For example, if an entity switches from A to B while
            // another rung also uses A, A stays marked because it is still used elsewhere, and B
            // is marked only if no other entity already uses it.
            RemoveUsagesIfNecessary(descriptorsDiff.DescriptorsRemoved,
                allDescriptorsUsedInProgramExceptCurrentEntity);
            AddUsagesIfNecessary(descriptorsDiff.DescriptorsAdded,
                allDescriptorsUsedInProgramExceptCurrentEntity);
        }

        /// <summary>
        /// Remove used descriptor if necessary
        /// </summary>
        /// <param name="oldDescriptorsUsed"></param>
        /// <param name="allDescriptorsUsedInProgram"></param>
        private void RemoveUsagesIfNecessary(IEnumerable<string> oldDescriptorsUsed,
            IEnumerable<string> allDescriptorsUsedInProgram)
        {
            foreach (string descriptor in oldDescriptorsUsed)
            {
                // A removed descriptor keeps its mark while any other entity in the program still
                // uses it.
                if (!allDescriptorsUsedInProgram.Contains(descriptor))
                {
                    // Unmarks the descriptor once this entity was its last user.
                    _soMachineBasicContext.PlcObjects.UseDescriptor(descriptor, LocalizationResources.UserLogicUsage, false);
                }
            }
        }

        /// <summary>
        /// Add used descriptor if necessary
        /// </summary>
        /// <param name="newDescriptorsUsed"></param>
        /// <param name="allDescriptorsUsedInProgram"></param>
        private void AddUsagesIfNecessary(IEnumerable<string> newDescriptorsUsed,
           IEnumerable<string> allDescriptorsUsedInProgram)
        {
            foreach (string descriptor in newDescriptorsUsed)
            {
                // A descriptor already used by another entity is left alone, since that entity's
                // usage already marked it.
                if (!allDescriptorsUsedInProgram.Contains(descriptor))
                {
                    // Marks the descriptor when this entity is its only user.
                    _soMachineBasicContext.PlcObjects.UseDescriptor(descriptor, LocalizationResources.UserLogicUsage, true);
                }
            }
        }

        #endregion
    }
}
