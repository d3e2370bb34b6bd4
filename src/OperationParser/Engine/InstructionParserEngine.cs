/*
 * Keeps, for one loaded project, the instruction parsers of each IL line or ladder element and the
 * multi-function-block handler of each rung. It sends each parse request through the
 * loop/condition parser, then the indexed-UDFB-init parser, then the multi-operand parser. It
 * records the temporary memory objects taken by multi-operand and multi-fb decompositions, split
 * by POU kind, and the %MW, %MD and %MF indexes the program uses. From these it recomputes the
 * memory-word total of the allocation and the online range flags whenever memory objects,
 * allocation settings or the connection state raise change events. Loading is bracketed by the
 * Loading handler, which suspends work and drops subscriptions, and the Loaded handler, which
 * rebuilds allocation state, subscribes again and reparses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine
{
    /// <summary>
    /// The engine that handles the parsing of instruction, multi operand and multi-fbs
    /// </summary>
    /// <remarks>
    /// A <see cref="IInstructionParserEngine"/> is a singleton which exists only for a specific project.
    /// As such it must be created when the project is initially loaded and disposed when the project is closed.
    /// </remarks>
    public class InstructionParserEngine : IInstructionParserEngine, IInternalParserEngine
    {
        /// <summary>
        /// Supplies the memory word, double word and float collections, the allocation entity and
        /// the stored label and temp-memory relations. Many methods below read it, and some rewrite
        /// its relation lists.
        /// </summary>
        private readonly ProjectDescriptor _projectDescriptor;
        /// <summary>
        /// Its IsConnected flag stops range evaluation and total recalculation while online. The
        /// constructor subscribes to its PropertyChanged event and Dispose removes that handler.
        /// </summary>
        private readonly IApplicationContext _applicationContext;

        /// <summary>
        /// True from the Loading handler until the Loaded handler. ComputeMultiFbDepth returns at
        /// once while the registered engine reports it set.
        /// </summary>
        private bool _isServiceSuspended;
        /// <summary>
        /// Copied from the Loading event arguments and cleared as the last step of the Loaded
        /// handler. While true, the IL refresh, the temp-memory relations and the multi-fb
        /// invalidation are skipped.
        /// </summary>
        private bool _isUpload;
        /// <summary>
        /// Rebuilt by InitializeMemoryAllocation on every load. Its entity's Allocation,
        /// ForcedCount and TotalObjectNumber drive most of the memory decisions below.
        /// </summary>
        private MemoryAllocationViewModel _memoryAllocationViewModel;

        // All instruction parsers
        private readonly Dictionary<Guid, IList<IInstructionParser>> _dictionaryInstructionParser;

        // Manage multi-fb within a rung
        private readonly Dictionary<Guid, IMultiFunctionBlocksInSameRung> _dictionarySeveralFb;

        // Management of temp address used (memory allocation purpose)
        // A same temp address can be used in several mast, free, fast or mast POU
        // But a temp address used in a mast, free, fast or udf POU can never be used in an udfb
        // In the same way a temp address used in an udfb can't be used in a mast, free, fast or udf POU
        private readonly Dictionary<MemoryObject, List<Guid>> _addressTempUsedInUdfbPou;
        /// <summary>
        /// Each table maps a temp memory object to the ids that registered it. A key is removed
        /// when its last id unregisters, so a non-empty table means that POU kind is using temp
        /// addresses right now.
        /// </summary>
        private readonly Dictionary<MemoryObject, List<Guid>> _addressTempUsedInUdfPou;
        private readonly Dictionary<MemoryObject, List<Guid>> _addressTempUsedInMastAndFreePou;
        private readonly Dictionary<MemoryObject, List<Guid>> _addressTempUsedInFastPou;
        /// <summary>
        /// Same structure for temp words of rungs holding several function blocks.
        /// UpdateTotalMemoryWordNumber and the automatic-mode test in the memory handler treat a
        /// non-empty table as meaning multi-fb is in use.
        /// </summary>
        private readonly Dictionary<MemoryObject, List<Guid>> _addressTempUsedInRungWithMultipleFb;

        /// <summary>
        /// Last memory index seen by ManageMultiOperation. The value -1 means none yet. It is reset
        /// to -1 on every load.
        /// </summary>
        private int _lastIndexUsed;

        /// <summary>
        /// Keyed "%MW", "%MD" and "%MF". Each set holds the indexes of objects flagged Used or
        /// EqUsed. The keys exist only between SubscribeAllMemoryObjects and
        /// UnsubscribeAllMemoryObjects.
        /// </summary>
        private readonly Dictionary<string, HashSet<int>> _memoryUsedInProgram;

        /// <summary>
        /// Online range flags. EvaluateRanges sets them while offline, and EvaluateRangesFromUpload
        /// sets them from PLC values.
        /// </summary>
        private readonly MultiOperandRanges _multiOperandRanges;

        /// <summary>
        /// Rung ids reported by RegisterMultiFbRungFromUpload that are still waiting for their rung
        /// controller. RegisterRungController forces their treatment and removes them.
        /// </summary>
        private readonly IList<Guid> _rungWithMultiFbUpload;

        /// <summary>
        /// Resolved once through the service locator and exposed unchanged by the
        /// LoopsAndConditionsIndexService property.
        /// </summary>
        private readonly ILoopsAndConditionsIndexService _loopsAndConditionsIndexService;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="projectDescriptor"></param>
        /// <param name="applicationContext"></param>
        public InstructionParserEngine(ProjectDescriptor projectDescriptor, IApplicationContext applicationContext)
        {
            _dictionaryInstructionParser = new Dictionary<Guid, IList<IInstructionParser>>();

            _addressTempUsedInUdfbPou = new Dictionary<MemoryObject, List<Guid>>();
            _addressTempUsedInUdfPou = new Dictionary<MemoryObject, List<Guid>>();
            _addressTempUsedInMastAndFreePou = new Dictionary<MemoryObject, List<Guid>>();
            _addressTempUsedInFastPou = new Dictionary<MemoryObject, List<Guid>>();
            _addressTempUsedInRungWithMultipleFb = new Dictionary<MemoryObject, List<Guid>>();

            _memoryUsedInProgram = new Dictionary<string, HashSet<int>>();

            _dictionarySeveralFb = new Dictionary<Guid, IMultiFunctionBlocksInSameRung>();

            _rungWithMultiFbUpload = new List<Guid>();

            _multiOperandRanges = new MultiOperandRanges();

            _projectDescriptor = projectDescriptor;
            _applicationContext = applicationContext;
            // With this subscription a later IsConnected change re-evaluates the ranges; Dispose
            // detaches the handler again.
            _applicationContext.PropertyChanged += OnApplicationContextPropertyChanged;

            _loopsAndConditionsIndexService = ServiceLocator.Current.GetInstance<ILoopsAndConditionsIndexService>();

            _isServiceSuspended = false;

            // Because this starts below any real index, the ManageMultiOperation call at the end
            // rebuilds whenever the allocation gives another index. For example, AutoAllocated 0
            // gives -1 and no rebuild, while AutoAllocated 10 gives 9 and a rebuild.
            _lastIndexUsed = -1;

            // Must run before SubscribeAllMemoryObjects and ManageMultiOperation, because both
            // read _memoryAllocationViewModel through UpdateTotalMemoryWordNumber.
            InitializeMemoryAllocation();

            // Fills the used-index sets from the current Used and EqUsed flags and recomputes the
            // total. The sets must be empty here, since adding an existing key throws.
            SubscribeAllMemoryObjects();

            ManageMultiOperation();
        }

        /// <summary>
        /// This method is called before parsing the project xml file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ProjectDescriptorOnNewProjectLoading(object sender, ProjectLoadedEventArgs e)
        {
            // Suspends depth computation while the project XML is parsed. The flag stays set until
            // the Loaded handler clears it.
            _isServiceSuspended = true;
            _isUpload = e.FromUpload;

            // Detaches from the current allocation entity and resets _lastIndexUsed to -1, so the
            // Loaded handler rebuilds against the new allocation.
            ResetMemoryAllocation();

            // Removes the set keys. Without this, the SubscribeAllMemoryObjects call in the Loaded
            // handler would throw on duplicate keys.
            UnsubscribeAllMemoryObjects();
        }

        /// <summary>
        /// This method is called after parsing the project xml file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ProjectDescriptorOnNewProjectLoaded(object sender, ProjectLoadedEventArgs e)
        {
            _isServiceSuspended = false;

            // Uploaded projects take their ranges from EvaluateRangesFromUpload, so this explicit
            // evaluation runs only for other loads.
            if (_isUpload == false)
            {
                EvaluateRanges();
            }

            // For an upload in automatic mode with multi-fb rungs pending, the temp words in the
            // stored temp-memory relations must not count as program usage, so their usages are
            // emptied before the used-index sets are rebuilt. The Allocation read here comes from
            // the view model built before this load, because InitializeMemoryAllocation runs
            // further down.
            if ((_isUpload == true) && (_rungWithMultiFbUpload.Any()) && (_memoryAllocationViewModel.MemoryAllocationEntity.Allocation == AllocationModeEnum.Automatic))
            {
                // Only a ProjectDescriptor sender is handled; any other sender skips the usage
                // clearing.
                ProjectDescriptor projectDescriptor = sender as ProjectDescriptor;
                if (projectDescriptor != null)
                {
                    foreach (TempMemoryRelation tempMemoryReferences in projectDescriptor.SoftwareConfiguration.TempMemoriesRelations)
                    {
                        foreach (string temp in tempMemoryReferences.TempMemoryAddresses)
                        {
                            var memoryObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(temp, false, true);
                            memoryObject.Usages.Clear();
                        }
                    }
                }
            }

            // Builds a new allocation view model over the loaded memory words and subscribes to
            // its entity. Both steps are needed before the total can be recomputed.
            InitializeMemoryAllocation();

            // Runs after the usage clearing above, so the used-index sets start without those temp
            // words.
            SubscribeAllMemoryObjects();

            // The true and false calls bracket the loop check and the reparse. Uploaded projects
            // skip both calls.
            if (_isUpload == false)
            {
                // update IL code to refresh LD code : only for not uploaded project
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ForceToUpdateIlCode(true);
            }

            // Check infinite loops
            ServiceLocator.Current.GetInstance<IProgramValidationService>().LookForInfiniteLoops();

            // _lastIndexUsed was reset to -1 while loading, so this rebuilds all parsed
            // instructions unless the new allocation also gives index -1.
            ManageMultiOperation();

            if (_isUpload == false)
            {
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ForceToUpdateIlCode(false);
            }

            // Cleared last, so every step above still sees the upload flag.
            _isUpload = false;
        }

        private void OnApplicationContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsConnected matters. EvaluateRanges does nothing while connected, so in
            // practice the ranges are recomputed when the connection drops.
            if (e.PropertyName == "IsConnected")
            {
                EvaluateRanges();
            }
        }

        // Evaluate ranges because a change on memory allocated
        private void MemoryAllocationEntityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is the allocation entity, despite the variable name. Changes made while
            // connected are ignored.
            var memoryAllocationViewModel = sender as MemoryAllocationEntity;
            if (memoryAllocationViewModel != null)
            {
                if (_applicationContext.IsConnected == false)
                {
                    // A new ForcedCount, or a switch of Allocation to a mode other than Forced,
                    // can move the last usable index. ManageMultiOperation rebuilds only if that
                    // index really moved. A switch into Forced is not acted on here.
                    if (e.PropertyName.Equals("ForcedCount"))
                    {
                        ManageMultiOperation();
                    }
                    else if (e.PropertyName.Equals("Allocation"))
                    {
                        if (memoryAllocationViewModel.Allocation != AllocationModeEnum.Forced)
                        {
                            ManageMultiOperation();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to call when a MemoryWord (or MemoryDoubleWord or MemoryFloat) is modify
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMemoryObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var memObject = sender as MemoryObject;
            if (memObject != null)
            {
                // In automatic mode with multi-fb temp words registered, a word newly flagged Used
                // that appears in the stored temp-memory relations has its usages cleared. The
                // handler then returns without touching the used-index sets.
                if (e.PropertyName == "Used" && _memoryAllocationViewModel.MemoryAllocationEntity.Allocation == AllocationModeEnum.Automatic &&
                    _addressTempUsedInRungWithMultipleFb.Any() &&
                    memObject.Used)
                {
                    if (_projectDescriptor.SoftwareConfiguration.TempMemoriesRelations.SelectMany(t => t.TempMemoryAddresses).Contains(memObject.Address))
                    {
                        memObject.Usages.Clear();
                        return;
                    }
                }

                // Either flag counts as program usage; the object leaves its set only when both
                // flags are false.
                var memoryUsedInProgram = memObject.Used || memObject.EqUsed;
                string prefixAddress;

                // Only %MW, %MD and %MF objects are subscribed; any other prefix throws.
                if (memObject.Address.StartsWith("%MW"))
                {
                    prefixAddress = "%MW";
                }
                else if (memObject.Address.StartsWith("%MD"))
                {
                    prefixAddress = "%MD";
                }
                else if (memObject.Address.StartsWith("%MF"))
                {
                    prefixAddress = "%MF";
                }
                else
                {
                    throw new InvalidOperationException();
                }

                // Only the highest %MW index is compared before and after, so %MD and %MF changes
                // update their own sets without triggering a total recalculation.
                var lastMemoryUsedInProgramOld =
                    GetLastMemoryObjectUsedInProgram(SimpleOperandType.MemoryWord);

                if (memoryUsedInProgram)
                {
                    // A missing key means the sets were cleared by UnsubscribeAllMemoryObjects;
                    // that case throws rather than recreating the key.
                    if (_memoryUsedInProgram.ContainsKey(prefixAddress))
                    {
                        if (_memoryUsedInProgram[prefixAddress].Contains(memObject.Index) == false)
                        {
                            _memoryUsedInProgram[prefixAddress].Add(memObject.Index);
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                else
                {
                    if (_memoryUsedInProgram.ContainsKey(prefixAddress))
                    {
                        if (_memoryUsedInProgram[prefixAddress].Contains(memObject.Index))
                        {
                            _memoryUsedInProgram[prefixAddress].Remove(memObject.Index);
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }

                var lastMemoryUsedInProgram =
                    GetLastMemoryObjectUsedInProgram(SimpleOperandType.MemoryWord);
                // Evaluate range because LastMemoryUsedInProgram has changed
                if (lastMemoryUsedInProgram != lastMemoryUsedInProgramOld)
                {
                    // Example: with %MW indexes {3, 10}, marking %MW12 used moves the maximum from
                    // 10 to 12 and recomputes the total. Marking %MW5 used leaves the maximum at
                    // 10 and stops here.
                    UpdateTotalMemoryWordNumber();
                }
            }
        }

        public bool IsUpload { get { return _isUpload; } }

        public ProjectDescriptor ProjectDescriptor { get { return _projectDescriptor; } }

        public IApplicationContext ApplicationContext { get { return _applicationContext; } }

        public bool IsServiceSuspended { get { return _isServiceSuspended; } }

        /// <summary>
        /// Read through the current allocation view model, which InitializeMemoryAllocation
        /// replaces on each load.
        /// </summary>
        public AllocationModeEnum AllocationMode { get { return _memoryAllocationViewModel.MemoryAllocationEntity.Allocation; } }

        /// <summary>
        /// Parse a LadderOperator or a LadderComparator contained in a ViewModel
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="useSymbol">useSymbol : if false => use AddressInstance in OperatorLabelEntityInstanceId to get html, else use symbol</param>
        /// <returns></returns>
        public InstructionsParseResult Run(Guid entityId, bool useSymbol = false)
        {
            // Entities added by the ladder registration methods hold one parser each, while
            // instruction lines hold all three kinds. Each kind present is tried in order, and the
            // first one whose HasHandledExpression is true after running supplies the result.
            if (_dictionaryInstructionParser.ContainsKey(entityId))
            {
                var loopOrConditionInstructionParser = _dictionaryInstructionParser[entityId].OfType<ILoopOrConditionInstructionParser>().SingleOrDefault();
                if (loopOrConditionInstructionParser != null)  // contains a loop or condition ?
                {
                    var res = loopOrConditionInstructionParser.Run(useSymbol);
                    if (loopOrConditionInstructionParser.HasHandledExpression)
                    {
                        return res;
                    }
                }

                var initIndexedUdfbInstructionParser = _dictionaryInstructionParser[entityId].OfType<IInitIndexedUdfbInstructionParser>().SingleOrDefault();
                if (initIndexedUdfbInstructionParser != null)  // contains a init of udfbs ?
                {
                    var res = initIndexedUdfbInstructionParser.Run(useSymbol);
                    if (initIndexedUdfbInstructionParser.HasHandledExpression)
                    {
                        return res;
                    }
                }

                // Single throws when the list has no multi-operand parser. This happens for a
                // loop-or-condition or init-UDFB element whose own parser did not handle the
                // expression.
                return _dictionaryInstructionParser[entityId].OfType<IMultiOperandInstructionParser>().Single().Run(useSymbol);

            }

            // Ids that were never registered, or were already unregistered, throw here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Parse a IL instruction, a LadderElementBase or a complete Ladder expression
        /// </summary>
        /// <param name="rungController"></param>
        /// <param name="expression"></param>
        public InstructionsParseResult Run(IRungController rungController, string expression)
        {
            // Builds short-lived parsers for an expression that is not tied to a registered entity
            // and tries them in the same order as the other Run overload. Each using block
            // disposes its parser once its result has been taken.
            using (var loopOrConditionInstructionParser = new LoopOrConditionInstructionParser(rungController, expression))
            {
                var resultLoopOrCondition = loopOrConditionInstructionParser.Run(false);
                if (!loopOrConditionInstructionParser.HasHandledExpression)
                {
                    using (var initIndexedUdfbInstructionParser = new InitIndexedUdfbInstructionParser(rungController, expression))
                    {
                        var resultMultiOperand = initIndexedUdfbInstructionParser.Run(false);
                        if (!initIndexedUdfbInstructionParser.HasHandledExpression)
                        {
                            using (var multiOperandInstructionParser = new MultiOperandInstructionParser(rungController, expression))
                            {
                                return multiOperandInstructionParser.Run(false);
                            }
                        }
                        return resultMultiOperand;
                    }
                }
                return resultLoopOrCondition;
            }
        }

        public void RegisterLadderOperatorViewModel(LadderOperatorViewModel ladderOperatorViewModel)
        {
            // Each entity id may be registered once; a second registration throws. The matching
            // Unregister call must come before the id can be registered again.
            if (_dictionaryInstructionParser.ContainsKey(ladderOperatorViewModel.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            _dictionaryInstructionParser.Add(ladderOperatorViewModel.Entity.Id, new List<IInstructionParser>
            {
                new MultiOperandInstructionParser(ladderOperatorViewModel, this)
            });
        }

        public void UnregisterLadderOperatorViewModel(LadderOperatorViewModel ladderOperatorViewModel)
        {
            // Unregistering an unknown id throws. Otherwise every parser in the entry is disposed
            // before the entry is removed.
            if (!_dictionaryInstructionParser.ContainsKey(ladderOperatorViewModel.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            foreach (IInstructionParser instructionParser in _dictionaryInstructionParser[ladderOperatorViewModel.Entity.Id])
            {
                instructionParser.Dispose();
            }

            _dictionaryInstructionParser.Remove(ladderOperatorViewModel.Entity.Id);
        }

        public void RegisterLadderComparatorViewModel(LadderComparatorViewModel ladderComparatorViewModel)
        {
            if (_dictionaryInstructionParser.ContainsKey(ladderComparatorViewModel.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            _dictionaryInstructionParser.Add(ladderComparatorViewModel.Entity.Id, new List<IInstructionParser>
            {
                new MultiOperandInstructionParser(ladderComparatorViewModel, this)
            });
        }

        public void UnregisterLadderComparatorViewModel(LadderComparatorViewModel ladderComparatorViewModel)
        {
            if (!_dictionaryInstructionParser.ContainsKey(ladderComparatorViewModel.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            foreach (IInstructionParser instructionParser in _dictionaryInstructionParser[ladderComparatorViewModel.Entity.Id])
            {
                instructionParser.Dispose();
            }

            _dictionaryInstructionParser.Remove(ladderComparatorViewModel.Entity.Id);
        }

        public void RegisterLadderLoopOrConditionsViewModel(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel)
        {
            if (_dictionaryInstructionParser.ContainsKey(ladderLoopOrConditionsViewModel.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            // Only a loop/condition parser is stored, so Run for this id returns that parser's
            // result when it handles the expression and otherwise throws from Single.
            _dictionaryInstructionParser.Add(ladderLoopOrConditionsViewModel.Entity.Id, new List<IInstructionParser>
            {
                new LoopOrConditionInstructionParser(ladderLoopOrConditionsViewModel, this)
            });
        }

        public void UnregisterLadderLoopOrConditionsViewModel(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel)
        {
            if (!_dictionaryInstructionParser.ContainsKey(ladderLoopOrConditionsViewModel.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            foreach (IInstructionParser instructionParser in _dictionaryInstructionParser[ladderLoopOrConditionsViewModel.Entity.Id])
            {
                instructionParser.Dispose();
            }

            _dictionaryInstructionParser.Remove(ladderLoopOrConditionsViewModel.Entity.Id);
        }

        public void RegisterLadderInitIndexedUdfbViewModel(LadderInitIndexedUdfbViewModel ladderInitIndexedUdfbViewModel)
        {
            if (_dictionaryInstructionParser.ContainsKey(ladderInitIndexedUdfbViewModel.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            // Only an init-UDFB parser is stored; Run behaves as for loop/condition elements when
            // the expression is not handled.
            _dictionaryInstructionParser.Add(ladderInitIndexedUdfbViewModel.Entity.Id, new List<IInstructionParser>
            {
                new InitIndexedUdfbInstructionParser(ladderInitIndexedUdfbViewModel, this)
            });
        }

        public void UnregisterLadderInitIndexedUdfbViewModel(LadderInitIndexedUdfbViewModel ladderInitIndexedUdfbViewModel)
        {
            if (!_dictionaryInstructionParser.ContainsKey(ladderInitIndexedUdfbViewModel.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            foreach (IInstructionParser instructionParser in _dictionaryInstructionParser[ladderInitIndexedUdfbViewModel.Entity.Id])
            {
                instructionParser.Dispose();
            }

            _dictionaryInstructionParser.Remove(ladderInitIndexedUdfbViewModel.Entity.Id);
        }

        public void RegisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel)
        {
            if (_dictionaryInstructionParser.ContainsKey(instructionLineViewModel.InstructionLineEntity.Id))
            {
                throw new InvalidOperationException();
            }

            // Run picks each kind by type, so list order matters only for the order in which
            // parsers are disposed and scanned by RebuildAllParsedInstruction.
            _dictionaryInstructionParser.Add(instructionLineViewModel.InstructionLineEntity.Id, new List<IInstructionParser>
            {
                new LoopOrConditionInstructionParser(instructionLineViewModel, this),
                new InitIndexedUdfbInstructionParser(instructionLineViewModel, this),
                new MultiOperandInstructionParser(instructionLineViewModel, this),
            });
        }

        public void UnregisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel)
        {
            if (!_dictionaryInstructionParser.ContainsKey(instructionLineViewModel.InstructionLineEntity.Id))
            {
                throw new InvalidOperationException();
            }

            foreach (IInstructionParser instructionParser in _dictionaryInstructionParser[instructionLineViewModel.InstructionLineEntity.Id])
            {
                instructionParser.Dispose();
            }

            _dictionaryInstructionParser.Remove(instructionLineViewModel.InstructionLineEntity.Id);
        }

        public void RegisterRungController(IRungController rungController)
        {
            // One multi-fb handler per rung id; registering a rung twice throws.
            if (_dictionarySeveralFb.ContainsKey(rungController.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            _dictionarySeveralFb.Add(rungController.Entity.Id, new MultiFunctionBlocksInSameRung(rungController, this));

            // A rung reported by an upload before its controller existed gets its treatment forced
            // now. It then leaves the pending list, so the forcing happens once per report.
            if (_rungWithMultiFbUpload.Contains(rungController.Entity.Id))
            {
                _dictionarySeveralFb[rungController.Entity.Id].ForceTreatment();
                
                // we have found the rungcontroller : no need anymore
                _rungWithMultiFbUpload.Remove(rungController.Entity.Id);
            }
        }

        public void UnRegisterRungController(IRungController rungController)
        {
            if (!_dictionarySeveralFb.ContainsKey(rungController.Entity.Id))
            {
                throw new InvalidOperationException();
            }

            // The handler is disposed before its entry is dropped.
            _dictionarySeveralFb[rungController.Entity.Id].Dispose();

            _dictionarySeveralFb.Remove(rungController.Entity.Id);
        }

        /// <summary>
        /// Event raised when SBMachine basic need to update the graphical instruction of ladder element
        /// </summary>
        /// <remarks>
        /// If more than one multi fb are discriminate in the same rung GraphicLadderInstructionUpdater class will update all
        /// instructions of each multi fbs but will update only one time
        /// </remarks>
        public event EventHandler<EntityIdEventArgs> UpdateInstruction;

        /// <summary>
        /// Check if a memory object can be used according to the value forced and the memory allocation mode
        /// Must be used for online simulation or online debug
        /// </summary>
        /// <param name="memoryObject"></param>
        /// <returns></returns>
        public bool IsMemoryObjectAllowedOnline(MemoryObject memoryObject)
        {
            // In forced mode, indexes up to and including ForcedCount pass. For example,
            // ForcedCount 200 accepts %MW200 and rejects %MW201.
            if (_memoryAllocationViewModel.MemoryAllocationEntity.Allocation == AllocationModeEnum.Forced)
            {
                // Memory objet index lower than or equal to MemoryAllocationViewModel.MemoryAllocationEntity.ForcedCount
                return (memoryObject.Index <= _memoryAllocationViewModel.MemoryAllocationEntity.ForcedCount);
            }
            // In other modes, a reserved tail is taken off the total, sized from the first range
            // flag found set, checked from UDFB down to multi-fb. With no flag set the tail is 0,
            // so every index up to the total passes.
            int total = _memoryAllocationViewModel.MemoryAllocationEntity.TotalObjectNumber;
            int addressUpperLimit = 0;

            if (_multiOperandRanges.MultiOperandInUdfbPouRangeAllowedOnline == true)
            {
                // The tail is the bound's Value plus one. For example, total 1000 and Value 49
                // give a tail of 50, so indexes up to 950 are accepted.
                KeyValuePair<int, int> itemBounds = MultiOperandHelper.MultiOperandBounds[_projectDescriptor.ManagementLevel][IlLadderPouType.FunctionBlock];
                addressUpperLimit = itemBounds.Value + 1;
            }
            else if (_multiOperandRanges.MultiOperandInUdfPouRangeAllowedOnline == true)
            {
                KeyValuePair<int, int> itemBounds = MultiOperandHelper.MultiOperandBounds[_projectDescriptor.ManagementLevel][IlLadderPouType.Function];
                addressUpperLimit = itemBounds.Value + 1;
            }
            else if (_multiOperandRanges.MultiOperandInFastPouRangeAllowedOnline == true)
            {
                KeyValuePair<int, int> itemBounds = MultiOperandHelper.MultiOperandBounds[_projectDescriptor.ManagementLevel][IlLadderPouType.MainTaskFastPou];
                addressUpperLimit = itemBounds.Value + 1;
            }
            else if (_multiOperandRanges.MultiOperandInMastAndFreePouRangeAllowedOnline == true)
            {
                KeyValuePair<int, int> itemBounds = MultiOperandHelper.MultiOperandBounds[_projectDescriptor.ManagementLevel][IlLadderPouType.Program];
                addressUpperLimit = itemBounds.Value + 1;
            }
            else if (_multiOperandRanges.MultiFbAllowedOnline == true)
            {
                // Without 32-bit UDFB support, the multi-fb tail is a single word.
                if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsUdfb32bits(_projectDescriptor.ManagementLevel) == false)
                {
                    addressUpperLimit = 1;
                }
                else
                {
                    // Udfb index must be between 1 and 31
                    int udfbIndex = MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.ManagementLevel].Keys.Max();

                    // Uses the bound stored for the highest UDFB index key of this management
                    // level.
                    addressUpperLimit = MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.ManagementLevel][udfbIndex].Value + 1;
                }
            }

            // The comparison below accepts indexes up to and including the total minus the tail.
            int addressLowerBound = total - addressUpperLimit;

            return (memoryObject.Index <= addressLowerBound);
        }

        /// <summary>
        /// Rebuild label relations from jump, if and for
        /// </summary>
        public void RebuildLoopOrCondLabelRelations()
        {
            // Stored relations are dropped first and replaced as a whole at the end through
            // SetLoopCondLabelRelations.
            _projectDescriptor.SoftwareConfiguration.LoopCondLabelRelations.Clear();

            var programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
            // Takes the rungs of every IL/Ladder POU controller. The query is lazy and is
            // enumerated again for the label occurrences below.
            var rungControllers = programWorkspaceController.IlLadderControllers.SelectMany(pou => pou.Rungs);

            var relations = new List<LoopCondLabelRelation>();
            foreach (var rungController in rungControllers)
            {
                // Ladder rungs are read from their loop/condition elements, and IL rungs from
                // their instruction text.
                if (rungController.IsLadderSelected)
                {
                    // Subroutine open and end elements carry no label relation, so they are
                    // filtered out.
                    var loopLadders = rungController.LadderElements.OfType<LadderLoopOrConditionsViewModel>()
                        .Where(elt => elt.ElementType != ProgramElementTypes.EndOfSubRoutine &&
                                      elt.ElementType != ProgramElementTypes.OpenSubRoutine);

                    foreach (var loopLadder in loopLadders)
                    {
                        int index;
                        // Elements whose Descriptor is not an integer are skipped without a
                        // relation.
                        if (int.TryParse(loopLadder.Descriptor, out index))
                        {
                            LoopCondLabelRelation relation;
                            // Counter loops keep the parts of their for-expression, parsed from
                            // the element's IL produced without symbols. Other types store only
                            // type and index.
                            if (loopLadder.ElementType == ProgramElementTypes.CounterLoop)
                            {
                                string left, operation, right, rightRight, operationRight;
                                LoopCondHelper.ExtractParametersFromForExpression(loopLadder.ToIL(false), out left, out operation, out right, out rightRight, out operationRight);
                                relation = new ForLabelRelation(index, left, operation, right, rightRight, operationRight);
                            }
                            else
                            {
                                relation = new LoopCondLabelRelation(loopLadder.ElementType, index);
                            }
                            relations.Add(relation);
                        }
                    }
                }
                else
                {
                    foreach (var instruction in rungController.InstructionLines)
                    {
                        var match = InstructionConstants.LoopsAndConditionsRegex.Match(instruction.InstText);
                        // Lines that start with IF or THEN, in any letter case, are excluded even
                        // when the regex matches.
                        if (match.Success &&
                            !instruction.InstText.StartsWith("THEN", StringComparison.InvariantCultureIgnoreCase) &&
                             !instruction.InstText.StartsWith("IF", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var type = LoopCondHelper.ExtractTypeFromInstruction(instruction.InstText);
                            var index = LoopCondHelper.ExtractIndexFromMatch(match);

                            LoopCondLabelRelation relation;
                            if (type == ProgramElementTypes.CounterLoop)
                            {
                                string left, operation, right, rightRight, operationRight;
                                LoopCondHelper.ExtractParametersFromForExpression(instruction.InstructionLineEntity.InstructionLine, out left, out operation, out right, out rightRight, out operationRight);
                                relation = new ForLabelRelation(index, left, operation, right, rightRight, operationRight);
                            }
                            else
                            {
                                relation = new LoopCondLabelRelation(type, index);
                            }

                            relations.Add(relation);
                        }
                    }
                }
            }

            // Labels already used by rungs. This lazy query runs again on every check in the loop
            // below.
            var occurrences = rungControllers.Where(rung => string.IsNullOrEmpty(rung.LabelIndex) == false).Select(rung => rung.LabelIndex);
            // Sorting by index, then by type, decides which relation receives which free label.
            relations = relations.OrderBy(relation => relation.Index).ThenBy(relation => relation.Type).ToList();

            var labels = new List<int>();
            // Free labels are collected in ascending order until there is one per relation. Below
            // RungLabelLimitation a number is free only if no rung uses it as its label; from that
            // limit up every number is free. Example: three relations and rung labels 0 and 2,
            // with RungLabelLimitation above 4, give labels 1, 3 and 4.
            for (var i = 0; i < PlcObjectLimitationConstants.AllLabelsLimitation; i++)
            {
                if (labels.Count >= relations.Count())
                {
                    break;
                }

                if (i < PlcObjectLimitationConstants.RungLabelLimitation)
                {
                    if (occurrences.All(label => !label.Equals(i.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        labels.Add(i);
                    }
                }
                else
                {
                    labels.Add(i);
                }
            }

            // The i-th sorted relation receives the i-th free label. Relations beyond the number
            // of labels found keep the Label they were constructed with.
            for (var i = 0; i < relations.Count(); i++)
            {
                if (labels.Count >= i + 1)
                {
                    var label = labels.ElementAt(i);
                    relations.ElementAt(i).Label = label;
                }
            }

            _projectDescriptor.SoftwareConfiguration.SetLoopCondLabelRelations(relations);
        }

        /// <summary>
        /// Rebuild temp memories relations for rung using multi Fb
        /// </summary>
        /// <remarks>
        /// In automatic allocation temp memory relations are stored in project descriptor
        /// </remarks>
        public void RebuildTempMemoriesRelations()
        {
            // Cleared first, so in forced mode or during an upload the stored list ends up empty.
            _projectDescriptor.SoftwareConfiguration.TempMemoriesRelations.Clear();

            var tempMemoriesRelations = new List<TempMemoryRelation>();

            // Memory allocation automatic
            if (!_isUpload && _memoryAllocationViewModel.MemoryAllocationEntity.Allocation == AllocationModeEnum.Automatic)
            {
                var programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
                var rungControllers = programWorkspaceController.IlLadderControllers.SelectMany(pou => pou.Rungs);

                // Iterates a copy of the handler dictionary, so the loop works on a fixed
                // snapshot.
                foreach (var dictSeveralFb in _dictionarySeveralFb.ToDictionary(p => p.Key, p => p.Value))
                {
                    if (dictSeveralFb.Value.IsMultiFbInSameRung)
                    {
                        // Rungs without a controller, or whose POU controller or POU is null, add
                        // no relation.
                        var rung = rungControllers.SingleOrDefault(r => r.Entity.Id == dictSeveralFb.Key);
                        if (rung != null)
                        {
                            var pou = rung.PouController;
                            if (pou != null && pou.Pou != null)
                            {
                                // Records the handler's temp addresses together with the POU
                                // section number and the rung index.
                                var tempMemoriesRelation = new TempMemoryRelation(dictSeveralFb.Value.AddressesUsed, pou.Pou.SectionNumber, rung.Entity.RungIndex);
                                tempMemoriesRelations.Add(tempMemoriesRelation);
                            }
                        }
                    }
                }
            }

            if (tempMemoriesRelations.Any())
            {
                tempMemoriesRelations = tempMemoriesRelations.OrderBy(t => t.SectionNumber).OrderBy(t => t.RungIndex).ToList();
            }
            _projectDescriptor.SoftwareConfiguration.SetTempMemoriesRelations(tempMemoriesRelations);
        }

        /// <summary>
        /// Rebuild all parsed instructions dumping all previous references 
        /// </summary>
        public void RebuildAllParsedInstruction()
        {
            // Keeps, per entity id, the first parser in list order that touches memory allocation.
            // That is a multi-operand parser of MultiOperand type, a loop/condition parser of IF,
            // THEN, ELSE, ENDIF, FOR or ENDFOR type, or an init-UDFB parser of InitUdfbInstances
            // type.
            var memoryAllocationRelatedInstruction = new Dictionary<Guid, IInstructionParser>();
            var multiFbRelatedInstruction = new Dictionary<Guid, IMultiFunctionBlocksInSameRung>();

            // Enumerates a copy of the parser dictionary.
            foreach (var instructionParserItem in _dictionaryInstructionParser.ToDictionary(p => p.Key, p => p.Value))
            {
                foreach (var instructionParser in instructionParserItem.Value)
                {
                    var multiOperandInstructionParser = instructionParser as IMultiOperandInstructionParser;
                    if (multiOperandInstructionParser != null)
                    {
                        // A bit-flag test: the MultiOperand bit must be set in Type, and other
                        // bits may be set too.
                        if ((multiOperandInstructionParser.Type & InstructionType.MultiOperand) == InstructionType.MultiOperand)
                        {
                            if (!memoryAllocationRelatedInstruction.ContainsKey(instructionParserItem.Key))
                            {
                                memoryAllocationRelatedInstruction.Add(instructionParserItem.Key, multiOperandInstructionParser);
                            }

                            // force to refresh
                            multiOperandInstructionParser.ClearPreviousTempAddress();
                        }
                    }

                    var loopOrConditionInstructionParser = instructionParser as ILoopOrConditionInstructionParser;
                    if (loopOrConditionInstructionParser != null)
                    {
                        if ((loopOrConditionInstructionParser.Type & InstructionType.If) == InstructionType.If ||
                            (loopOrConditionInstructionParser.Type & InstructionType.Then) == InstructionType.Then ||
                            (loopOrConditionInstructionParser.Type & InstructionType.Else) == InstructionType.Else ||
                            (loopOrConditionInstructionParser.Type & InstructionType.EndIf) == InstructionType.EndIf ||
                            (loopOrConditionInstructionParser.Type & InstructionType.For) == InstructionType.For ||
                            (loopOrConditionInstructionParser.Type & InstructionType.EndFor) == InstructionType.EndFor)
                        {
                            if (!memoryAllocationRelatedInstruction.ContainsKey(instructionParserItem.Key))
                            {
                                memoryAllocationRelatedInstruction.Add(instructionParserItem.Key, loopOrConditionInstructionParser);
                            }
                        }
                    }

                    var initIndexedUdfbInstructionParser = instructionParser as IInitIndexedUdfbInstructionParser;
                    if (initIndexedUdfbInstructionParser != null)
                    {
                        if ((initIndexedUdfbInstructionParser.Type & InstructionType.InitUdfbInstances) == InstructionType.InitUdfbInstances)
                        {
                            if (!memoryAllocationRelatedInstruction.ContainsKey(instructionParserItem.Key))
                            {
                                memoryAllocationRelatedInstruction.Add(instructionParserItem.Key, initIndexedUdfbInstructionParser);
                            }
                        }
                    }
                }
            }

            // Multi-fb rungs are invalidated and remembered only outside uploads. During an upload
            // none are collected, so no UpdateInstruction events are raised below.
            if (_isUpload == false)
            {
                foreach
                    (
                    var dictSeveralFb in _dictionarySeveralFb.ToDictionary(p => p.Key, p => p.Value)
                        .Where(dictSeveralFb => dictSeveralFb.Value.IsMultiFbInSameRung))
                {
                    multiFbRelatedInstruction.Add(dictSeveralFb.Key, dictSeveralFb.Value);
                    dictSeveralFb.Value.InvalidatePreviousEvaluation();
                }
            }
            // Validation runs by POU kind in the order UDFB, UDF, fast, then mast/free. Each call
            // revalidates every distinct rung whose collected parser has that POU type.
            UpdateUdfbPouMultiOperandInstruction(memoryAllocationRelatedInstruction);
            UpdateUdfPouMultiOperandInstruction(memoryAllocationRelatedInstruction);
            UpdateFastPouMultiOperandInstruction(memoryAllocationRelatedInstruction);
            UpdateMastAndFreePouMultiOperandInstruction(memoryAllocationRelatedInstruction);

            if (!_isUpload)
            {
                // Each multi-fb rung is announced once through UpdateInstruction, after all
                // validation is done.
                foreach (var instructionUpdated in multiFbRelatedInstruction)
                {
                    if (UpdateInstruction != null)
                    {
                        UpdateInstruction(this, new EntityIdEventArgs(instructionUpdated.Key));
                    }
                }
            }

        }

        /// <summary>
        /// Rebuild instruction for init instance and udfb in callee rungs
        /// </summary>
        public void RebuildInitTemplateFunctionBlockInstructions()
        {
            // Runs every registered init-UDFB parser again without symbols and discards the
            // results.
            foreach (IInitIndexedUdfbInstructionParser instructionParser in
                    (from pair in _dictionaryInstructionParser.Values from parser in pair
                     select parser).OfType<IInitIndexedUdfbInstructionParser>())
            {
                instructionParser.Run(false);
            }
        }

        /// <summary>
        /// Clear the decomposition of all multi operand instructions
        /// </summary>
        public void ClearAllDecomposition()
        {
            // Covers every multi-operand parser of every registered entity.
            foreach 
                (
                var multiOperandInstructionParser in
                    _dictionaryInstructionParser.SelectMany(dict => dict.Value).OfType<IMultiOperandInstructionParser>()
                )
            {
                multiOperandInstructionParser.ClearDecomposition();
            }
        }

        /// <summary>
        /// Get the multi function block handler for a rung
        /// </summary>
        /// <param name="rungEntityId"></param>
        /// <returns></returns>
        public IMultiFunctionBlocksInSameRung GetMultiFunctionBlocksInSameRung(Guid rungEntityId)
        {
            // Returns null rather than throwing for a rung without a handler.
            if (!_dictionarySeveralFb.ContainsKey(rungEntityId))
            {
                return null;
            }
            return _dictionarySeveralFb[rungEntityId];
        }

        /// <summary>
        /// Get MW used by the list of multi fb in the project
        /// </summary>
        public IEnumerable<string> GetMultiFbTempMemoryAddresses
        {
            get
            {
                // Union of the bit-extraction addresses of all rung handlers, with duplicates
                // removed. The query is lazy, so it reflects the dictionary at the time it is
                // enumerated.
                return _dictionarySeveralFb.Select(d => d.Value)
                        .SelectMany(p => p.BitExtractionAddressUsed)
                        .Distinct();
            }
        }

        /// <summary>
        /// Evaluate the ranges from the values sent by the PLC
        /// </summary>
        /// <param name="values"></param>
        public void EvaluateRangesFromUpload(bool[] values)
        {
            // Used for uploaded projects in place of the offline EvaluateRanges.
            _multiOperandRanges.EvaluateRangesFromUpload(values);
        }

        /// <summary>
        /// Compute the depth of each pou and update the parsing of multi fb if necessary
        /// </summary>
        /// <param name="udfCalls"></param>
        public void ComputeMultiFbDepth(Dictionary<IlLadderPou, Dictionary<ILadderIlViewModelBase, List<UserFunctionPou>>> udfCalls)
        {
            // Skipped while the registered engine is suspended by loading, or while any registered
            // parser is running.
            if (ServiceLocator.Current.GetInstance<IInstructionParserEngine>().IsServiceSuspended)
            {
                return;
            }
            if (_dictionaryInstructionParser.Values.SelectMany(v => v).Any(p => p.IsRunning))
            {
                return;
            }

            var parsersToRebuild = new List<Guid>();
            foreach (var call in udfCalls)
            {
                // Each caller POU starts at depth 1, or 2 if it is a UserFunctionPou. When
                // SetDepth returns true, every multi-fb handler on that POU's rungs is invalidated
                // once and queued for an update.
                var depth = 1;
                var udf = call.Key as UserFunctionPou;
                if (udf != null)
                {
                    depth = 2;
                }
                var res = call.Key.SetDepth(depth);
                if (res)
                {
                    var rungIds = call.Key.RungEntities.Select(r => r.Id);
                    var parsers = GetMultiFbParsers(rungIds);
                    foreach (var parser in parsers)
                    {
                        if (!parsersToRebuild.Contains(parser))
                        {
                            _dictionarySeveralFb[parser].InvalidatePreviousEvaluation();
                            parsersToRebuild.Add(parser);
                        }
                    }
                }
            }

            // Pushes depths down to the called UDFBs until a full pass gets no true from SetDepth.
            // Each callee takes the larger of its current depth and its caller's depth plus one.
            // Example: a UDFB called from a depth-1 program and from a depth-2 function ends at
            // depth 3.
            bool run = false;
            while (!run)
            {
                var upToDate = false;
                foreach (var call in udfCalls)
                {
                    foreach (var udfb in call.Value.SelectMany(v => v.Value))
                    {
                        var newDepth = Math.Max(call.Key.Depth + 1, udfb.Depth);
                        var res = udfb.SetDepth(newDepth);
                        if (res)
                        {
                            var rungIds = udfb.RungEntities.Select(r => r.Id);
                            var parsers = GetMultiFbParsers(rungIds);
                            foreach (var parser in parsers)
                            {
                                if (!parsersToRebuild.Contains(parser))
                                {
                                    _dictionarySeveralFb[parser].InvalidatePreviousEvaluation();
                                    parsersToRebuild.Add(parser);
                                }
                            }
                            upToDate = true;
                        }
                    }
                }
                if (!upToDate)
                {
                    run = true;
                }
            }

            // Each queued rung is announced once through UpdateInstruction.
            foreach (var parser in parsersToRebuild)
            {
                if (UpdateInstruction != null)
                {
                    UpdateInstruction(this, new EntityIdEventArgs(parser));
                }
            }
        }

        public MultiOperandRanges MultiOperandRanges { get { return _multiOperandRanges; } }

        /// <summary>
        /// Returns the highest used index for the operand's prefix, or -1 when its set is empty or
        /// missing. Operand types other than the three memory kinds throw.
        /// </summary>
        public int GetLastMemoryObjectUsedInProgram(SimpleOperandType simpleOperandType)
        {
            string key;
            switch (simpleOperandType)
            {
                case SimpleOperandType.MemoryWord:
                    key = "%MW";
                    break;
                case SimpleOperandType.MemoryDoubleWord:
                    key = "%MD";
                    break;
                case SimpleOperandType.MemoryFloatWord:
                    key = "%MF";
                    break;
                default:
                    throw new InvalidOperationException();
            }
            if (_memoryUsedInProgram.ContainsKey(key))
            {
                if (_memoryUsedInProgram[key].Any())
                {
                    return (_memoryUsedInProgram[key].Max());
                }
            }
            return -1;
        }

        public IEnumerable<string> GetAddressTempOfUdfbPou()
        {
            // Each of these getters returns a list snapshot of the addresses of its table's keys.
            return _addressTempUsedInUdfbPou.Keys.Select(k => k.Address).ToList();
        }

        public IEnumerable<string> GetAddressTempOfUdfPou()
        {
            return _addressTempUsedInUdfPou.Keys.Select(k => k.Address).ToList();
        }

        public IEnumerable<string> GetAddressTempOfMastAndFreePou()
        {
            return _addressTempUsedInMastAndFreePou.Keys.Select(k => k.Address).ToList();
        }

        public IEnumerable<string> GetAddressTempOfFastPou()
        {
            return _addressTempUsedInFastPou.Keys.Select(k => k.Address).ToList();
        }

        public IEnumerable<string> GetAddressesTempOfRungWithMultipleFb()
        {
            // Unlike the other getters, this one returns a lazy query over the live keys.
            return _addressTempUsedInRungWithMultipleFb.Keys.Select(k => k.Address);
        }

        public void RegisterTempObjectForMultiOperand(MemoryObject basePlcObject, Guid id,
            IlLadderPouType pouType)
        {
            // Picks the table by POU kind, with RungInProgram sharing the mast/free table. A new
            // object starts with a one-id list. An id already listed for that object throws, and
            // any other POU kind throws.
            if (pouType == IlLadderPouType.MainTaskFastPou)
            {
                if (_addressTempUsedInFastPou.ContainsKey(basePlcObject))
                {
                    if (!_addressTempUsedInFastPou[basePlcObject].Contains(id))
                    {
                        _addressTempUsedInFastPou[basePlcObject].Add(id);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                else
                {
                    _addressTempUsedInFastPou.Add(basePlcObject, new List<Guid> { id });
                }
            }
            else if (pouType == IlLadderPouType.Program || pouType == IlLadderPouType.RungInProgram)
            {
                if (_addressTempUsedInMastAndFreePou.ContainsKey(basePlcObject))
                {
                    if (!_addressTempUsedInMastAndFreePou[basePlcObject].Contains(id))
                    {
                        _addressTempUsedInMastAndFreePou[basePlcObject].Add(id);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                else
                {
                    _addressTempUsedInMastAndFreePou.Add(basePlcObject, new List<Guid> { id });
                }
            }
            else if (pouType == IlLadderPouType.Function)
            {
                if (_addressTempUsedInUdfPou.ContainsKey(basePlcObject))
                {
                    if (!_addressTempUsedInUdfPou[basePlcObject].Contains(id))
                    {
                        _addressTempUsedInUdfPou[basePlcObject].Add(id);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                else
                {
                    _addressTempUsedInUdfPou.Add(basePlcObject, new List<Guid> { id });
                }
            }
            else if (pouType == IlLadderPouType.FunctionBlock)
            {
                if (_addressTempUsedInUdfbPou.ContainsKey(basePlcObject))
                {
                    if (!_addressTempUsedInUdfbPou[basePlcObject].Contains(id))
                    {
                        _addressTempUsedInUdfbPou[basePlcObject].Add(id);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                else
                {
                    _addressTempUsedInUdfbPou.Add(basePlcObject, new List<Guid> { id });
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
            // Recomputed after every registration; the total can grow when the new temp word lies
            // past the current last one.
            UpdateTotalMemoryWordNumber();
        }

        public void UnregisterTempObjectForMultiOperand(MemoryObject basePlcObject, Guid id,
            IlLadderPouType pouType)
        {
            // Mirror of registration: an unknown object or id throws. An object whose id list
            // becomes empty is removed, so the Any() tests in EvaluateRanges reflect only live
            // temp usage.
            if (pouType == IlLadderPouType.MainTaskFastPou)
            {
                if (_addressTempUsedInFastPou.ContainsKey(basePlcObject))
                {
                    if (_addressTempUsedInFastPou[basePlcObject].Contains(id))
                    {
                        _addressTempUsedInFastPou[basePlcObject].Remove(id);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                    if (_addressTempUsedInFastPou[basePlcObject].Any() == false)
                    {
                        _addressTempUsedInFastPou.Remove(basePlcObject);
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else if (pouType == IlLadderPouType.Program || pouType == IlLadderPouType.RungInProgram)
            {
                if (_addressTempUsedInMastAndFreePou.ContainsKey(basePlcObject))
                {
                    if (_addressTempUsedInMastAndFreePou[basePlcObject].Contains(id))
                    {
                        _addressTempUsedInMastAndFreePou[basePlcObject].Remove(id);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                    if (_addressTempUsedInMastAndFreePou[basePlcObject].Any() == false)
                    {
                        _addressTempUsedInMastAndFreePou.Remove(basePlcObject);
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else if (pouType == IlLadderPouType.Function)
            {
                if (_addressTempUsedInUdfPou.ContainsKey(basePlcObject))
                {
                    if (_addressTempUsedInUdfPou[basePlcObject].Contains(id))
                    {
                        _addressTempUsedInUdfPou[basePlcObject].Remove(id);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                    if (_addressTempUsedInUdfPou[basePlcObject].Any() == false)
                    {
                        _addressTempUsedInUdfPou.Remove(basePlcObject);
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else if (pouType == IlLadderPouType.FunctionBlock)
            {
                if (_addressTempUsedInUdfbPou.ContainsKey(basePlcObject))
                {
                    if (_addressTempUsedInUdfbPou[basePlcObject].Contains(id))
                    {
                        _addressTempUsedInUdfbPou[basePlcObject].Remove(id);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }

                    if (_addressTempUsedInUdfbPou[basePlcObject].Any() == false)
                    {
                        _addressTempUsedInUdfbPou.Remove(basePlcObject);
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
            UpdateTotalMemoryWordNumber();
        }

        public void RegisterTempObjectForMultiFb(MemoryObject basePlcObject, Guid id)
        {
            // Same bookkeeping without a POU split. This table does not feed
            // GetLastMemoryWordUsedAsTempAddress, so it changes the total only through the
            // reserved size in UpdateTotalMemoryWordNumber.
            if (_addressTempUsedInRungWithMultipleFb.ContainsKey(basePlcObject))
            {
                if (!_addressTempUsedInRungWithMultipleFb[basePlcObject].Contains(id))
                {
                    _addressTempUsedInRungWithMultipleFb[basePlcObject].Add(id);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                _addressTempUsedInRungWithMultipleFb.Add(basePlcObject, new List<Guid> { id });
            }
            UpdateTotalMemoryWordNumber();
        }

        public void UnregisterTempObjectForMultiFb(MemoryObject basePlcObject, Guid id)
        {
            // An unknown object or id throws, and an empty id list removes the object, as in the
            // multi-operand tables.
            if (_addressTempUsedInRungWithMultipleFb.ContainsKey(basePlcObject))
            {
                if (_addressTempUsedInRungWithMultipleFb[basePlcObject].Contains(id))
                {
                    _addressTempUsedInRungWithMultipleFb[basePlcObject].Remove(id);
                }
                else
                {
                    throw new InvalidOperationException();
                }
                if (_addressTempUsedInRungWithMultipleFb[basePlcObject].Any() == false)
                {
                    _addressTempUsedInRungWithMultipleFb.Remove(basePlcObject);
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
            UpdateTotalMemoryWordNumber();
        }

        public void RegisterMultiFbRungFromUpload(Guid rungId)
        {
            // Duplicates are not checked; each RegisterRungController or
            // UnregisterAllRungWithMultiFbs call removes one occurrence.
            _rungWithMultiFbUpload.Add(rungId);
        }

        public void UnregisterAllRungWithMultiFbs(Guid rungId)
        {
            if (_rungWithMultiFbUpload.Contains(rungId))
            {
                _rungWithMultiFbUpload.Remove(rungId);
            }
        }

        public ILoopsAndConditionsIndexService LoopsAndConditionsIndexService { get { return _loopsAndConditionsIndexService; } }

        #region Private Methods

        private MemoryWord GetLastMemoryWordUsedAsTempAddress()
        {
            // Expands each temp object of the four POU tables into the simple addresses it
            // occupies and resolves them to PLC objects, without duplicates. It returns the memory
            // word with the highest index, or null when none is a MemoryWord.
            var basePlcObjects = new List<BasePlcObject>();

            foreach (var memoryObject in _addressTempUsedInUdfbPou.Keys)
            {
                foreach (var address in MultiOperandHelper.GetSimpleOperandAddressUsed(memoryObject.Address, true))
                {
                    var basePlcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(address, false, true);
                    if (!basePlcObjects.Contains(basePlcObject))
                    {
                        basePlcObjects.Add(basePlcObject);
                    }
                }
            }

            foreach (var memoryObject in _addressTempUsedInUdfPou.Keys)
            {
                foreach (var address in MultiOperandHelper.GetSimpleOperandAddressUsed(memoryObject.Address, true))
                {
                    var basePlcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(address, false, true);
                    if (!basePlcObjects.Contains(basePlcObject))
                    {
                        basePlcObjects.Add(basePlcObject);
                    }
                }
            }

            foreach (var memoryObject in _addressTempUsedInMastAndFreePou.Keys)
            {
                foreach (var address in MultiOperandHelper.GetSimpleOperandAddressUsed(memoryObject.Address, true))
                {
                    var basePlcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(address, false, true);
                    if (!basePlcObjects.Contains(basePlcObject))
                    {
                        basePlcObjects.Add(basePlcObject);
                    }
                }
            }

            foreach (var memoryObject in _addressTempUsedInFastPou.Keys)
            {
                foreach (var address in MultiOperandHelper.GetSimpleOperandAddressUsed(memoryObject.Address, true))
                {
                    var basePlcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(address, false, true);
                    if (!basePlcObjects.Contains(basePlcObject))
                    {
                        basePlcObjects.Add(basePlcObject);
                    }
                }
            }

            var memoryWords = basePlcObjects.OfType<MemoryWord>().ToList();

            if (memoryWords.Any())
            {
                return memoryWords.OrderBy(mw => mw.Index).Last();
            }

            return null;
        }

        private void ManageMultiOperation()
        {
            // -1 as last memory word index start at 0
            var lastMemoryIndex = (_memoryAllocationViewModel.MemoryAllocationEntity.Allocation == AllocationModeEnum.Automatic)
                ? _memoryAllocationViewModel.AutoAllocated - 1
                : _memoryAllocationViewModel.MemoryAllocationEntity.ForcedCount - 1;

            // Example: ForcedCount 500 in forced mode gives index 499. The total and every parsed
            // instruction are rebuilt only when that index differs from the last one seen.
            if (_lastIndexUsed != lastMemoryIndex)
            {
                _lastIndexUsed = lastMemoryIndex;
                UpdateTotalMemoryWordNumber();
                RebuildAllParsedInstruction();
            }
        }

        private void UpdateTotalMemoryWordNumber()
        {
            // While connected, the total stays at the value last computed offline.
            var isApplicationConnected = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.IsConnected;
            if (isApplicationConnected)
            {
                return; // do not update total memory word number when connected to a device (online settings, online simulation, online debug)
            }

            // The reserve stays 0 while no multi-fb temp words are registered.
            int totalReservedObjectSize = 0;

            // use _addressTempUsedInRungWithMultipleFb count to find out if we are in a multi-fb project
            if (_addressTempUsedInRungWithMultipleFb.Any())
            {
                // Levels without multi-op range support reserve a single word.
                if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsMultiOpRanges(_projectDescriptor.ManagementLevel) == false)
                {
                    totalReservedObjectSize = 1;
                }
                else
                {
                    // Reads the bound keyed by the table's Count and the bound keyed 1. The
                    // reserve spans from the former's Key to the latter's Value; for example, Key
                    // 70 and Value 100 reserve 31 words.
                    var lastBound = MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.ManagementLevel][
                        MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.ManagementLevel].Count];
                    var upperLimit = lastBound.Key;
                    var lowerLimit = MultiFunctionBlocksInSameRung.MultiFbBounds[_projectDescriptor.ManagementLevel][1].Value; // the limit for Udfb index 1 is always the same in MEA and FWs containing the feature

                    totalReservedObjectSize = lowerLimit - upperLimit + 1;
                }
            }

            var lastMemoryWordUsedAsTempAddress = GetLastMemoryWordUsedAsTempAddress();

            // A temp memory word sets the total first, then forced mode, then the last %MW used by
            // the program. Example for the last case: highest used %MW99 with no reserve gives
            // 100, and no used word gives just the reserve.
            if (lastMemoryWordUsedAsTempAddress != null)
            {
                // On levels where this check is true, the reserve is not added on top of the last
                // temp word.
                if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.FixesMemoryAllocationForcedBug(_projectDescriptor.ManagementLevel))
                {
                    _memoryAllocationViewModel.MemoryAllocationEntity.TotalObjectNumber = lastMemoryWordUsedAsTempAddress.Index + 1;
                }
                else
                {
                    _memoryAllocationViewModel.MemoryAllocationEntity.TotalObjectNumber = lastMemoryWordUsedAsTempAddress.Index + 1 + totalReservedObjectSize;
                }
            }
            else if (_memoryAllocationViewModel.MemoryAllocationEntity.Allocation == AllocationModeEnum.Forced)
            {
                _memoryAllocationViewModel.MemoryAllocationEntity.TotalObjectNumber = _memoryAllocationViewModel.MemoryAllocationEntity.ForcedCount + totalReservedObjectSize;
            }
            else
            {
                int lastMemoryUsedInProgram = GetLastMemoryObjectUsedInProgram(SimpleOperandType.MemoryWord);
                if (lastMemoryUsedInProgram != -1)
                {
                    _memoryAllocationViewModel.MemoryAllocationEntity.TotalObjectNumber = lastMemoryUsedInProgram + 1 + totalReservedObjectSize;
                }
                else
                {
                    _memoryAllocationViewModel.MemoryAllocationEntity.TotalObjectNumber = totalReservedObjectSize;
                }
            }
            // Ranges are refreshed after every offline recalculation.
            EvaluateRanges();
        }

        private void SubscribeAllMemoryObjects()
        {
            // Adding keys that already exist throws, so this must follow construction or
            // UnsubscribeAllMemoryObjects.
            _memoryUsedInProgram.Add("%MW", new HashSet<int>());
            _memoryUsedInProgram.Add("%MD", new HashSet<int>());
            _memoryUsedInProgram.Add("%MF", new HashSet<int>());

            foreach (var memoryWord in _projectDescriptor.SoftwareConfiguration.MemoryWords)
            {
                // Every word, double word and float is subscribed whether used or not, so a later
                // change in its flags reaches the sets.
                memoryWord.PropertyChanged += OnMemoryObjectPropertyChanged;
                if (memoryWord.Used || memoryWord.EqUsed)
                {
                    _memoryUsedInProgram["%MW"].Add(memoryWord.Index);
                }
            }

            foreach (var memoryDoubleWord in _projectDescriptor.SoftwareConfiguration.MemoryDoubleWords)
            {
                memoryDoubleWord.PropertyChanged += OnMemoryObjectPropertyChanged;
                if (memoryDoubleWord.Used || memoryDoubleWord.EqUsed)
                {
                    _memoryUsedInProgram["%MD"].Add(memoryDoubleWord.Index);
                }
            }

            foreach (var memoryFloat in _projectDescriptor.SoftwareConfiguration.MemoryFloats)
            {
                memoryFloat.PropertyChanged += OnMemoryObjectPropertyChanged;
                if (memoryFloat.Used || memoryFloat.EqUsed)
                {
                    _memoryUsedInProgram["%MF"].Add(memoryFloat.Index);
                }
            }
            UpdateTotalMemoryWordNumber();
        }

        private void UnsubscribeAllMemoryObjects()
        {
            foreach (var memoryWord in _projectDescriptor.SoftwareConfiguration.MemoryWords)
            {
                memoryWord.PropertyChanged -= OnMemoryObjectPropertyChanged;
            }

            foreach (var memoryDoubleWord in _projectDescriptor.SoftwareConfiguration.MemoryDoubleWords)
            {
                memoryDoubleWord.PropertyChanged -= OnMemoryObjectPropertyChanged;
            }

            foreach (var memoryFloat in _projectDescriptor.SoftwareConfiguration.MemoryFloats)
            {
                memoryFloat.PropertyChanged -= OnMemoryObjectPropertyChanged;
            }

            // Removing the keys lets the next SubscribeAllMemoryObjects add them again.
            _memoryUsedInProgram.Clear();
        }

        private void InitializeMemoryAllocation()
        {
            // Wraps each memory word in a view model and builds the allocation view model over the
            // project's memory-word allocation entity. ResetMemoryAllocation undoes the entity
            // subscription.
            var memoryWordRelatedViewModels = new List<IDataConfigurationViewModel>();
            memoryWordRelatedViewModels.AddRange(
                _projectDescriptor.SoftwareConfiguration.MemoryWords.Select(
                    memoryWord => new MemoryWordViewModel(memoryWord)));

            _memoryAllocationViewModel = new MemoryAllocationViewModel(ProgramTreeItemType.MemoryWord, _projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation, memoryWordRelatedViewModels);
            _memoryAllocationViewModel.MemoryAllocationEntity.PropertyChanged += MemoryAllocationEntityOnPropertyChanged;
        }

        private void ResetMemoryAllocation()
        {
            // -1 makes the next ManageMultiOperation rebuild unless the new index is also -1.
            _lastIndexUsed = -1;

            _memoryAllocationViewModel.MemoryAllocationEntity.PropertyChanged -= MemoryAllocationEntityOnPropertyChanged;
            _memoryAllocationViewModel.UnsubscribeEvent();
        }

        private void EvaluateRanges()
        {
            if (_applicationContext.IsConnected == false)
            {
                // The flags cascade: UDFB temps imply the UDF range, which implies fast, which
                // implies mast/free. Multi-fb is allowed when fast is set or multi-fb temps exist.
                // Example: fast-POU temps alone set fast, mast/free and multi-fb, but not UDFB or
                // UDF.
                this.MultiOperandRanges.MultiOperandInUdfbPouRangeAllowedOnline = _addressTempUsedInUdfbPou.Any();
                this.MultiOperandRanges.MultiOperandInUdfPouRangeAllowedOnline = _addressTempUsedInUdfPou.Any() || this.MultiOperandRanges.MultiOperandInUdfbPouRangeAllowedOnline;
                this.MultiOperandRanges.MultiOperandInFastPouRangeAllowedOnline = _addressTempUsedInFastPou.Any() || this.MultiOperandRanges.MultiOperandInUdfPouRangeAllowedOnline;
                this.MultiOperandRanges.MultiOperandInMastAndFreePouRangeAllowedOnline = _addressTempUsedInMastAndFreePou.Any() || this.MultiOperandRanges.MultiOperandInFastPouRangeAllowedOnline;
                this.MultiOperandRanges.MultiFbAllowedOnline = this.MultiOperandRanges.MultiOperandInFastPouRangeAllowedOnline || (_addressTempUsedInRungWithMultipleFb != null && _addressTempUsedInRungWithMultipleFb.Any());
            }
        }

        private void UpdateUdfbPouMultiOperandInstruction(Dictionary<Guid, IInstructionParser> dictParsers)
        {
            RunRungControllerValidation(dictParsers.Where(d => d.Value.PouType == IlLadderPouType.FunctionBlock));
        }

        private void UpdateUdfPouMultiOperandInstruction(Dictionary<Guid, IInstructionParser> dictParsers)
        {
            RunRungControllerValidation(dictParsers.Where(d => d.Value.PouType == IlLadderPouType.Function));
        }

        private void UpdateMastAndFreePouMultiOperandInstruction(Dictionary<Guid, IInstructionParser> dictParsers)
        {
            RunRungControllerValidation(dictParsers.Where(d => d.Value.PouType == IlLadderPouType.Program || d.Value.PouType == IlLadderPouType.RungInProgram));
        }

        private void UpdateFastPouMultiOperandInstruction(Dictionary<Guid, IInstructionParser> dictParsers)
        {
            RunRungControllerValidation(dictParsers.Where(d => d.Value.PouType == IlLadderPouType.MainTaskFastPou));
        }

        private void RunRungControllerValidation(IEnumerable<KeyValuePair<Guid, IInstructionParser>> dictParsers)
        {
            // Rungs are split by editor mode and deduplicated, so a rung with several parsers is
            // validated once.
            var rungControllerLadder = new List<IRungController>();
            var rungControllerIL = new List<IRungController>();

            foreach (var parser in dictParsers)
            {
                var rung = parser.Value.RungController;
                if (rung.IsLadderSelected)
                {
                    rungControllerLadder.Add(rung);
                }
                else
                {
                    rungControllerIL.Add(rung);
                }
            }

            foreach (var rungController in rungControllerLadder.Distinct())
            {
                var rung = rungController as RungController;
                // Ladder rungs refresh their element configuration before validation.
                rung.UpdateLadderElementsConfiguration();
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateLadderRung(rung);
            }

            foreach (var rungController in rungControllerIL.Distinct())
            {
                // IL rungs are validated first and refresh their instruction configuration
                // afterwards.
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateIlProgram(rungController, false);
                rungController.UpdateInstructionsConfiguration();
            }
        }

        private IEnumerable<Guid> GetMultiFbParsers(IEnumerable<Guid> rungEntityIds)
        {
            // Returns the ids from rungEntityIds that have a multi-fb handler. Callers index
            // _dictionarySeveralFb with them directly.
            var parsers = new List<Guid>();
            foreach (var multiFb in _dictionarySeveralFb)
            {
                if (rungEntityIds.Contains(multiFb.Key))
                {
                    parsers.Add(multiFb.Key);
                }
            }
            return parsers;
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            // Undoes the allocation, memory-object and connection subscriptions, then disposes
            // every registered instruction parser before clearing the table.
            ResetMemoryAllocation();

            UnsubscribeAllMemoryObjects();

            _applicationContext.PropertyChanged -= OnApplicationContextPropertyChanged;

            foreach (var dictParser in _dictionaryInstructionParser)
            {
                foreach (var parser in dictParser.Value)
                {
                    parser.Dispose();
                }
            }

            _dictionaryInstructionParser.Clear();
        }

        #endregion
    }
}
