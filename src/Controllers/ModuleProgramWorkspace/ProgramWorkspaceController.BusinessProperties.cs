/*
 * Exposes the program workspace controller's bindable state to the view: selected POUs, mapping
 * and allocation view models, memory-type and pulse-generator selections, quick search, and the
 * layout of up to three view slots. Most setters store a backing field and raise a
 * property-changed notification by name. Selecting a mapping type and calling DisplayView re-raise
 * a fixed set of dependent names so the view re-reads the visibility arrays. Layout state lives in
 * _displayedView, three (view type, section id) tuples, plus _displayedViewInPopup.
 * ViewEmplacement turns that state into one boolean per slot, which each panel property returns
 * when its condition holds and replaces with all false otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Common;
using System.Timers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.ElementProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using System.Runtime.CompilerServices;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Program workspace controller
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        #region Business Properties

        #region SelectedPouController

        /// <summary>
        /// Selected Pou controller
        /// </summary>
        public PouController SelectedPouController
        {
            get
            {
                // The current POU is the last entry of _selectedPous, so with several POUs
                // selected the most recently added one wins. The result is null when the
                // collection is empty.
                return _selectedPous.LastOrDefault();
            }
            set
            {
                // The guard compares only against the last selected POU. Assigning a POU that is
                // already selected but not last still calls SelectPou.
                if (SelectedPouController != value)
                {
                    SelectPou(value, false);
                }
            }
        }

        #endregion

        #region SelectedGrafcetController

        /// <summary>
        /// Selected Grafcet controller
        /// </summary>
        public PouController SelectedGrafcetController
        {
            get
            {
                // Read-only here; the backing field is assigned elsewhere in the controller.
                return _selectedGrafcetController;
            }
        }

        #endregion

        #region SelectedPouControllers

        /// <summary>
        /// Selected Pou Controllers
        /// </summary>
        public ObservableCollection<PouController> SelectedPouControllers
        {
            get
            {
                // Returns the live collection instance, so views bound to it see selection changes
                // and SelectedPouController tracks its last item.
                return _selectedPous;
            }
        }

        #endregion

        #region SelectedPouId

        /// <summary>
        /// Selected Pou id
        /// </summary>
        public Guid? SelectedPouId
        {
            get
            {
                if (SelectedPouController != null)
                {
                    // Reads through SelectedPouController, so the id belongs to the last selected
                    // POU.
                    return SelectedPouController.Pou.Id;
                }
                // Null means nothing is selected, that is, _selectedPous is empty.
                return null;
            }
        }

        #endregion

        #region SelectedProgramTreeItemType

        /// <summary>
        /// Selected program tree item type
        /// </summary>
        public ProgramTreeItemType SelectedProgramTreeItemType
        {
            get
            {
                return _selectedProgramTreeItemType;
            }
            set
            {
                // The equality guard keeps listeners from being notified when the same tree item
                // type is assigned again.
                if (_selectedProgramTreeItemType != value)
                {
                    _selectedProgramTreeItemType = value;
                    RaisePropertyChanged("SelectedProgramTreeItemType");
                }
            }
        }

        #endregion

        #region SelectedProgramTreeItemName

        /// <summary>
        /// Selected program tree item name
        /// </summary>
        public string SelectedProgramTreeItemName
        {
            get
            {
                return _selectedProgramTreeItemName;
            }
            set
            {
                // Same guard pattern as SelectedProgramTreeItemType; comparison is ordinal string
                // equality, so a name differing only in case still raises a change.
                if (_selectedProgramTreeItemName != value)
                {
                    _selectedProgramTreeItemName = value;
                    RaisePropertyChanged("SelectedProgramTreeItemName");
                }
            }
        }

        #endregion

        #region WatchListController

        /// <summary>
        /// Watch list controller
        /// </summary>
        public WatchListController WatchListController
        {
            get
            {
                return _watchListController;
            }
        }

        #endregion

        #region ConstantImportExportController

        /// <summary>
        /// Constant Import/Export controller
        /// </summary>
        public ConstantImportExportController ConstantImportExportController
        {
            get
            {
                return _constantImportExportController;
            }
        }

        #endregion

        #region ElementPropertiesController

        /// <summary>
        /// Element properties controller
        /// </summary>
        public ElementPropertiesController ElementPropertiesController
        {
            // Returns the child controller held by this workspace controller; no notification
            // exists for it, so bindings read it once.
            get { return _elementPropertiesController; }
        }

        #endregion

        #region Mapping ViewModels

        #region MemoryAllocationViewModel

        /// <summary>
        /// Memory allocation view model.
        /// </summary>
        public MemoryAllocationViewModel MemoryAllocationViewModel
        {
            get
            {
                // Read-only; IsMemoryAllocationVisible and IsIoScannerVisible read flags from this
                // instance on every evaluation.
                return _memoryAllocationViewModel;
            }
        }

        #endregion

        #region PtoObjectsAllocationViewModel

        /// <summary>
        /// PTO objects allocation view model.
        /// </summary>
        public PtoObjectsAllocationViewModel PtoObjectsAllocationViewModel
        {
            get
            {
                // IsPtoObjectsAllocationVisible reads its flag from this instance.
                return _ptoObjectsAllocationViewModel;
            }
        }

        #endregion

        #region List of all type of mapping view model

        /// <summary>
        /// All data objects view model.
        /// </summary>
        public IList<IDataConfigurationViewModel> AllDataObjectsVm
        {
            // SendRecvSmsVm queries this list on each read.
            get { return _allDataObjectsVm; }
            set
            {
                // Order matters: the first notification fires while the field still holds the old
                // list, the second after the new list is stored. There is no equality guard, so
                // reassigning the same list raises both names again.
                RaisePropertyChanged("AllDataObjectsVmChanging"); //will generate an interruption of the mapping view to create a new datagrid
                _allDataObjectsVm = value;
                RaisePropertyChanged("AllDataObjectsVm");
            }
        }

        #endregion

        #region List of selected mapping view model

        /// <summary>
        /// Selected data object view model.
        /// </summary>
        public IDataConfigurationViewModel SelectedDataObjectVm
        {
            get { return _selectedDataObjectVm; }
            set
            {
                // No equality guard: every assignment raises SelectedDataObjectVm, even for the
                // same instance.
                _selectedDataObjectVm = value;
                RaisePropertyChanged("SelectedDataObjectVm");
                // Drum and PID selections also get typed shortcuts. Any other type, or null,
                // leaves SelectedDrumVm and SelectedPidVm at their previous values rather than
                // clearing them.
                if (_selectedDataObjectVm is DrumViewModel)
                {
                    SelectedDrumVm = _selectedDataObjectVm as DrumViewModel; //keep a specific link to drum for controls
                }
                else if (_selectedDataObjectVm is PidViewModel)
                {
                    SelectedPidVm = _selectedDataObjectVm as PidViewModel;
                }
            }
        }

        /// <summary>
        /// Selected data objects view models.
        /// </summary>
        public ObservableCollection<IDataConfigurationViewModel> SelectedDataObjects
        {
            // Returns the live collection instance, separate from the single SelectedDataObjectVm.
            get { return _selectedDataObjects; }
        }

        #endregion

        /// <summary>
        /// Selected drum view model
        /// </summary>
        public DrumViewModel SelectedDrumVm
        {
            get { return _selectedDrumVm; }
            set
            {
                // Assigned directly by the SelectedDataObjectVm setter when a drum is chosen, and
                // raises its own notification each time.
                _selectedDrumVm = value;
                RaisePropertyChanged("SelectedDrumVm");
            }
        }

        /// <summary>
        /// Selected send receive SMS view model
        /// </summary>
        public IDataConfigurationViewModel SendRecvSmsVm
        {
            // SingleOrDefault returns null when no SMS view model is in the list. It throws
            // InvalidOperationException when the list holds more than one.
            get { return _allDataObjectsVm.SingleOrDefault(vm => vm is SendRecvSmsViewModel); }
        }


        /// <summary>
        /// Mapping view models
        /// </summary>
        public IList<MappingViewModel> MappingViewModels
        {
            get { return _mappingViewModels; }
            set
            {
                // No equality guard, so each assignment notifies bound views.
                _mappingViewModels = value;
                RaisePropertyChanged("MappingViewModels");
            }
        }

        /// <summary>
        /// Is the configuration locked or the controller connected
        /// </summary>
        public bool IsLockedOrConnected
        {
            // Recomputed from ApplicationContext on every read; no notification is raised from
            // this file when that flag changes.
            get { return !ApplicationContext.CanEditConfiguration; }
        }

        /// <summary>
        /// Selected pid view model
        /// </summary>
        public PidViewModel SelectedPidVm
        {
            get { return _selectedPidVm; }
            set
            {
                // Set by the SelectedDataObjectVm setter when a PID view model is selected.
                _selectedPidVm = value;
                RaisePropertyChanged("SelectedPidVm");
            }
        }

        #endregion

        #region Memory and Constant instructions parameters

        /// <summary>
        /// Memory Objects
        /// </summary>
        public MemoryObjectRepresentation MemoryObjectRepresentation
        {
            // Read-only instance owned by the controller.
            get { return _memoryObjectRepresentation; }
        }

        /// <summary>
        /// Selected memory object type
        /// </summary>
        public MemoryTypeEnum SelectedMemoryObjectType
        {
            get
            {
                return _selectedMemoryObjectType;
            }
            set
            {
                // The new type is stored before the command runs, so
                // SelectMemoryTypeCommandExecute observes the updated field. The command runs only
                // if its can-execute check accepts the value.
                if (_selectedMemoryObjectType != value)
                {
                    _selectedMemoryObjectType = value;
                    if (SelectMemoryTypeCommandCanExecute(value))
                    {
                        SelectMemoryTypeCommandExecute(value);
                    }

                    // Clearing the search goes through the QuickSearch setter, which runs
                    // ManageSearching only if the stored text was not already empty. The
                    // SelectedMemoryObjectType notification is raised last, after command and
                    // search have settled.
                    QuickSearch = string.Empty;
                    RaisePropertyChanged("SelectedMemoryObjectType");
                }
            }
        }

        /// <summary>
        /// IO Object selected
        /// </summary>
        public IoObjectRepresentation IoObjectRepresentation
        {
            // Read-only instance owned by the controller.
            get { return _objectRepresentation; }
        }

        /// <summary>
        /// Collection of all configured Pulse Trains Outputs depending of the PLC and extensions.
        /// </summary>
        public IEnumerable<PulseTrainOutput> ConfiguredPulseTrainOutputs
        {
            get
            {

                // Builds a new list on every read, with CPU outputs first and then each
                // extension's in the order of Extensions. PWM-type outputs are excluded. Example:
                // a CPU with one PWM and one other output plus an extension with one non-PWM
                // output gives two items.
                List<PulseTrainOutput> pulseGenerators = new List<PulseTrainOutput>(CurrentProject.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs.Where(pulseTrainOutput => pulseTrainOutput.Type != PtoTypeEnum.PWM));

                foreach (ModuleExtensionObject extension in CurrentProject.HardwareConfiguration.Plc.Extensions)
                {
                    pulseGenerators.AddRange(extension.PulseTrainOutputs.Where(pulseTrainOutput => pulseTrainOutput.Type != PtoTypeEnum.PWM));
                }

                return pulseGenerators;
            }

        }

        /// <summary>
        /// Selected pulse generator type
        /// </summary>
        public PtoTypeEnum SelectedPulseGeneratorType
        {
            get { return _selectedPulseGeneratorType; }
            set
            {
                if (_selectedPulseGeneratorType != value)
                {
                    // UpdatePulseGeneratorCollection is called while the field still holds the old
                    // type, and receives both old and new types.
                    UpdatePulseGeneratorCollection(_selectedPulseGeneratorType, value);
                    _selectedPulseGeneratorType = value;
                    RaisePropertyChanged("SelectedPulseGeneratorType");
                }
            }
        }

        /// <summary>
        /// Collection of all configured High Speed Counter depending of the PLC and extensions.
        /// </summary>
        public IEnumerable<HighSpeedCounter> ConfiguredHighSpeedCounters
        {
            get
            {

                // Same construction as ConfiguredPulseTrainOutputs: CPU counters then extension
                // counters, each read building a fresh list and excluding Encoder-type counters.
                List<HighSpeedCounter> highSpeedCounters = new List<HighSpeedCounter>(CurrentProject.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Where(highSpeedCounter => highSpeedCounter.Type != HscTypeEnum.Encoder));

                foreach (ModuleExtensionObject extension in CurrentProject.HardwareConfiguration.Plc.Extensions)
                {
                    highSpeedCounters.AddRange(extension.HighSpeedCounters.Where(highSpeedCounter => highSpeedCounter.Type != HscTypeEnum.Encoder));
                }

                return highSpeedCounters;
            }

        }

        #endregion

        #region ConstantStringAssistantViewModel
        /// <summary>
        /// Constant string assistant view model.
        /// </summary>
        public ConstantStringAssistantViewModel ConstantStringAssistantViewModel
        {
            get
            {
                // Read-only instance owned by the controller.
                return _constantStringAssistantViewModel;
            }
        }
        #endregion

        /// <summary>
        /// Task/Mast Tasks controllers
        /// </summary>
        public FastTaskViewModel FastTaskVm
        {
            // Read-only; the task view models are created elsewhere in the controller.
            get { return _fastTaskViewModel; }
        }

        /// <summary>
        /// MAST task view model exposed to the view; read-only.
        /// </summary>
        public MastTaskViewModel MastTaskVm
        {
            get { return _mastTaskViewModel; }
        }

        /// <summary>
        /// CPU behavior view model exposed to the view; read-only.
        /// </summary>
        public CpuBehaviorViewModel CpuBehaviorVm
        {
            get { return _cpuBehaviorViewModel; }
        }
        #region QuickSearch

        /// <summary>
        /// Quick search
        /// </summary>
        public string QuickSearch
        {
            get
            {
                return _quickSearch;
            }
            set
            {
                if (value != _quickSearch)
                {
                    // Text is stored upper-cased with the invariant culture, while null and empty
                    // are stored unchanged. The guard compares the raw input with the stored
                    // upper-cased text. Example: with "ABC" stored, typing "abc" differs, so "ABC"
                    // is stored again and ManageSearching and the notification run again.
                    _quickSearch = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : value;
                    ManageSearching();
                    RaisePropertyChanged("QuickSearch");
                }
            }
        }

        /// <summary>
        /// Is quick search visible or not
        /// </summary>
        public bool[] IsQuickSearchVisible
        {
            get
            {
                //Quick Search is displayed only in mapping view.
                if (IsViewDisplayed(WorkspaceViewType.Mapping))
                {
                    // Quick search covers constants, memory objects, system bits and words,
                    // grafcet steps, timers, counters and user-defined function blocks. It does
                    // not cover pulse train outputs.
                    if (_selectedMappingType == ProgramTreeItemType.ConstantDoubleWord ||
                        _selectedMappingType == ProgramTreeItemType.ConstantMemoryFloat ||
                        _selectedMappingType == ProgramTreeItemType.ConstantWord || _selectedMappingType == ProgramTreeItemType.MemoryDoubleWord ||
                        _selectedMappingType == ProgramTreeItemType.MemoryFloat || _selectedMappingType == ProgramTreeItemType.MemoryWord ||
                        _selectedMappingType == ProgramTreeItemType.MemoryBit ||
                        _selectedMappingType == ProgramTreeItemType.SystemWord || _selectedMappingType == ProgramTreeItemType.SystemBit ||
                        _selectedMappingType == ProgramTreeItemType.GrafcetStep || _selectedMappingType == ProgramTreeItemType.Timer ||
                        _selectedMappingType == ProgramTreeItemType.Counter || _selectedMappingType == ProgramTreeItemType.UserDefineFunctionBlock)
                    {
                        // Returns the slots where the mapping view sits, so the search box appears
                        // only in those slots.
                        return ViewEmplacement(WorkspaceViewType.Mapping);
                    }
                }
                // A new all-false array is returned whenever the mapping view is not shown or the
                // selected type is not searchable.
                return new[] { false, false, false };
            }
        }

        /// <summary>
        /// Is constant import/export visible or not
        /// </summary>
        public bool[] IsConstImportExportVisible
        {
            get
            {
                if (IsViewDisplayed(WorkspaceViewType.Mapping))
                {
                    // Import/export applies only to the three constant types, a subset of the
                    // quick search types.
                    if (_selectedMappingType == ProgramTreeItemType.ConstantDoubleWord ||
                        _selectedMappingType == ProgramTreeItemType.ConstantMemoryFloat ||
                        _selectedMappingType == ProgramTreeItemType.ConstantWord)
                    {
                        return ViewEmplacement(WorkspaceViewType.Mapping);
                    }
                }
                return new[] { false, false, false };
            }
        }

        /// <summary>
        /// Is memory allocation visible or not
        /// </summary>
        public bool[] IsMemoryAllocationVisible
        {
            get
            {
                // The view model flag is checked before the slot scan; both must hold for any slot
                // to be true.
                if (MemoryAllocationViewModel.IsEnabled && IsViewDisplayed(WorkspaceViewType.Mapping))
                {
                    return ViewEmplacement(WorkspaceViewType.Mapping);
                }
                return new[] { false, false, false };
            }
        }

        /// <summary>
        /// Is io scanner visible or not
        /// </summary>
        public bool[] IsIoScannerVisible
        {
            get
            {
                // Uses the view model's IsIoScanner flag rather than IsEnabled, so the two panels
                // can be shown independently.
                if (MemoryAllocationViewModel.IsIoScanner && IsViewDisplayed(WorkspaceViewType.Mapping))
                {
                    return ViewEmplacement(WorkspaceViewType.Mapping);
                }
                return new[] { false, false, false };
            }
        }

        /// <summary>
        /// Is PTO objects allocation visible or not
        /// </summary>
        public bool[] IsPtoObjectsAllocationVisible
        {
            get
            {
                // Visibility follows the PTO allocation view model's own flag combined with the
                // mapping view being placed in a slot.
                if (PtoObjectsAllocationViewModel.IsPtoObjectsAllocationVisible && IsViewDisplayed(WorkspaceViewType.Mapping))
                {
                    return ViewEmplacement(WorkspaceViewType.Mapping);
                }
                return new[] { false, false, false };
            }
        }

        #endregion

        /// <summary>
        /// Search text.
        /// </summary>
        public string SearchText
        {
            get { return _search; }
            set
            {
                // Unlike QuickSearch, the text is stored as given, with no equality guard or
                // upper-casing.
                _search = value;
                RaisePropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Symbol text.
        /// </summary>
        public string SymbolText
        {
            get { return _symbol; }
            set
            {
                // Stored as given, with no guard; each assignment raises SymbolText.
                _symbol = value;
                RaisePropertyChanged("SymbolText");
            }
        }

        /// <summary>
        /// Defaults to true until something assigns the property.
        /// </summary>
        bool _canResetConstants = true;
        /// <summary>
        /// Determines if can realy Reset all constants
        /// </summary>
        public bool CanResetContants
        {
            get { return _canResetConstants; }
            set
            {
                // No equality guard, so every assignment notifies bindings.
                _canResetConstants = value;
                RaisePropertyChanged("CanResetContants");
            }
        }
        #endregion

        #region Special properties for Views management
        /// <summary>
        /// Mapping type selected
        /// </summary>
        public ProgramTreeItemType SelectedMappingType
        {
            get
            {
                return _selectedMappingType;
            }
            set
            {
                if (_selectedMappingType != value)
                {
                    // The value is stored even when it is None, but notifications are raised only
                    // for other values. Bindings keep their last evaluated state until another
                    // notification, such as one from DisplayView.
                    _selectedMappingType = value;
                    if (value != ProgramTreeItemType.None)
                    {
                        //force the refresh of view
                        RaisePropertyChanged("SelectedMappingType");
                        // These names are re-raised because their values depend on
                        // _selectedMappingType.
                        RaisePropertyChanged("Title");
                        RaisePropertyChanged("ViewsTitle");
                        RaisePropertyChanged("DisplayMemoryWords");
                        RaisePropertyChanged("DisplayConstantWords");
                        RaisePropertyChanged("DisplayPulseGenerators");
                        RaisePropertyChanged("DisplayMappingView");

                        #region Special properties for Views management
                        // The panel visibility arrays also depend on the mapping type, so they are
                        // refreshed in the same pass.
                        RaisePropertyChanged("IsQuickSearchVisible");
                        RaisePropertyChanged("IsConstImportExportVisible");
                        RaisePropertyChanged("IsMemoryAllocationVisible");
                        RaisePropertyChanged("IsIoScannerVisible");
                        RaisePropertyChanged("IsPtoObjectsAllocationVisible");
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Display object when the view is in the emplacement 'i'
        /// </summary>
        /// <param name="viewType">Type of view asking the emplacement</param>
        public bool[] ViewEmplacement(WorkspaceViewType viewType)
        {
            // Entry i is true when slot i holds viewType, whether or not that slot is in a popup.
            // Example: slots {Logic, Mapping, None} give {false, true, false} for Mapping.
            return new[] { _displayedView[0].Item1 == viewType, _displayedView[1].Item1 == viewType, _displayedView[2].Item1 == viewType };
        }

        /// <summary>
        /// The three ratios
        /// </summary>
        public string[] ViewsRatio
        {
            get
            {
                // Returns the same array instance that RefreshMultiViewsRatio writes into, so
                // callers see its updates in place.
                return _viewsRatio;
            }
        }

        /// <summary>
        /// Should only memory words ui be displayed?
        /// </summary>
        public bool[] DisplayMemoryWords
        {
            get
            {
                // True only in the mapping view's slot, and only when memory words are selected.
                if (_selectedMappingType == ProgramTreeItemType.MemoryWord && IsViewDisplayed(WorkspaceViewType.Mapping))
                {
                    return ViewEmplacement(WorkspaceViewType.Mapping);
                }
                return new[] { false, false, false };
            }
        }

        /// <summary>
        /// Should only constant words ui be displayed?
        /// </summary>
        public bool[] DisplayConstantWords
        {
            get
            {
                // True only in the mapping view's slot, and only when constant words are selected.
                if (_selectedMappingType == ProgramTreeItemType.ConstantWord && IsViewDisplayed(WorkspaceViewType.Mapping))
                {
                    return ViewEmplacement(WorkspaceViewType.Mapping);
                }
                return new[] { false, false, false };
            }
        }

        /// <summary>
        /// Should only Pulse generators ui be displayed?
        /// </summary>
        public bool[] DisplayPulseGenerators
        {
            get
            {
                // True only in the mapping view's slot, and only when pulse train outputs are
                // selected.
                if (_selectedMappingType == ProgramTreeItemType.PulseTrainOutput && IsViewDisplayed(WorkspaceViewType.Mapping))
                {
                    return ViewEmplacement(WorkspaceViewType.Mapping);
                }
                return new[] { false, false, false };
            }
        }

        /// <summary>
        /// The three views that are displayed
        /// </summary>
        public Tuple<WorkspaceViewType, string>[] DisplayedViews
        {
            get
            {
                // Returns the backing array itself; DisplayView replaces its tuples in place.
                return _displayedView;
            }
        }

        /// <summary>
        /// Check whether view is displayed or not (independently of its emplacement)
        /// </summary>
        /// <param name="viewType">Type of the view being checked</param>
        /// <returns>True if view is displayed</returns>
        public bool IsViewDisplayed(WorkspaceViewType viewType)
        {
            // Scans all three slots, including slots shown in a popup.
            foreach (Tuple<WorkspaceViewType, string> displayedviewType in DisplayedViews)
            {
                if (displayedviewType.Item1 == viewType)
                {
                    return true;
                }
            }
            // Reached only when no slot holds the requested view type.
            return false;
        }

        /// <summary>
        /// Last view closed.
        /// </summary>
        public int LastViewClosed { get; set; }

        /// <summary>
        /// Refresh multi views ratio.
        /// </summary>
        public void RefreshMultiViewsRatio()
        {
            // A slot gets "*" when it holds a view and is not in a popup, otherwise "Auto".
            // Example: slots {Logic, None, Mapping in popup} give {"*", "Auto", "Auto"}.
            for (int i = 0; i < 3; i++)
            {
                if (DisplayedViewsBool[i] && !DisplayedViewInPopup[i])
                {
                    ViewsRatio[i] = "*";
                }
                else
                {
                    ViewsRatio[i] = "Auto";
                }
            }
            // The array was mutated in place, so one notification makes bindings re-read all three
            // ratios.
            RaisePropertyChanged("ViewsRatio");
        }

        /// <summary>
        /// Displays a specific view. The view gets replaced by the previously displayed view.
        /// </summary>
        /// <param name="viewType">Type of view</param>
        /// <param name="sectionId">Id of the section where stuff occur</param>
        public void DisplayView(WorkspaceViewType viewType, string sectionId = null)
        {
            if (viewType == WorkspaceViewType.Logic)
            {
                // For the Logic view, the attached view expands its configuration before any slot
                // changes.
                AttachedView.ExpandConfiguration();//Expand configuration
            }
            // With None, no slot changes, but all notifications below are still raised, which
            // refreshes the bindings.
            if (viewType != WorkspaceViewType.None)
            {
                for (int i = 0; i < 3; i++)
                {
                    // The first slot matching any of four conditions is overwritten: it already
                    // shows this view, it is empty, it is the last slot, or multiple views are
                    // off, which always picks slot 0. Example: {Logic, None, None} plus Mapping
                    // fills slot 1. With three different views shown, a fourth replaces slot 2.
                    if (_displayedView[i].Item1 == viewType || _displayedView[i].Item1 == WorkspaceViewType.None || i == 2 || !UserSettings.Instance.MultipleViews)
                    {
                        _displayedView[i] = new Tuple<WorkspaceViewType, string>(viewType, sectionId);//viewType will replace the view at position i
                        break;
                    }
                }
            }
            RaisePropertyChanged("DisplayedView");
            RaisePropertyChanged("DisplayedViewsBool");
            // Must run after the slot write, because the ratios are derived from
            // DisplayedViewsBool. It raises ViewsRatio itself.
            RefreshMultiViewsRatio();
            RaisePropertyChanged("DisplayedViews");
            RaisePropertyChanged("DisplayMemoryWords");
            RaisePropertyChanged("DisplayConstantWords");
            RaisePropertyChanged("DisplayPulseGenerators");

            RaisePropertyChanged("IsQuickSearchVisible");
            RaisePropertyChanged("IsConstImportExportVisible");
            RaisePropertyChanged("IsMemoryAllocationVisible");
            RaisePropertyChanged("IsIoScannerVisible");
            RaisePropertyChanged("IsPtoObjectsAllocationVisible");
            RaisePropertyChanged("Title");
            RaisePropertyChanged("ViewsTitle");
            RaisePropertyChanged("DisplayMappingView");

        }

        /// <summary>
        /// Is the corresponding view displayed (true) or not (false).
        /// </summary>
        public bool[] DisplayedViewsBool
        {
            get
            {
                // A slot counts as displayed when it holds a view and that view is not in a popup.
                // A new array is built on each read.
                return new[]{
                           DisplayedViews[0].Item1 != WorkspaceViewType.None &&
                           !DisplayedViewInPopup[0],

                           DisplayedViews[1].Item1 != WorkspaceViewType.None &&
                           !DisplayedViewInPopup[1],

                           DisplayedViews[2].Item1 != WorkspaceViewType.None &&
                           !DisplayedViewInPopup[2]
                           };
            }
        }

        /// <summary>
        /// Is the displayed view in popup
        /// </summary>
        public bool[] DisplayedViewInPopup
        {
            get
            {
                // Returns the backing array; RefreshMultiViewsRatio and DisplayedViewsBool read it
                // per slot.
                return _displayedViewInPopup;
            }
        }

        /// <summary>
        /// Display mapping view.
        /// </summary>
        public bool[] DisplayMappingView
        {
            get
            {
                // This list differs from the quick search list: it includes memory, constant,
                // timer, counter and user-defined function block types, but not system objects or
                // grafcet steps.
                if (SelectedMappingType == ProgramTreeItemType.MemoryBit || SelectedMappingType == ProgramTreeItemType.MemoryWord ||
                    SelectedMappingType == ProgramTreeItemType.MemoryDoubleWord || SelectedMappingType == ProgramTreeItemType.MemoryFloat ||
                    SelectedMappingType == ProgramTreeItemType.ConstantWord || SelectedMappingType == ProgramTreeItemType.ConstantDoubleWord ||
                    SelectedMappingType == ProgramTreeItemType.ConstantMemoryFloat || SelectedMappingType == ProgramTreeItemType.Timer ||
                    SelectedMappingType == ProgramTreeItemType.Counter || SelectedMappingType == ProgramTreeItemType.UserDefineFunctionBlock)
                {
                    if (IsViewDisplayed(WorkspaceViewType.Mapping))
                    {
                        // Returns the mapping view's slot positions, so the mapping grid shows
                        // only where that view is placed.
                        return ViewEmplacement(WorkspaceViewType.Mapping);
                    }
                }
                // New all-false array when the type is not listed or no slot holds the mapping
                // view.
                return new[] { false, false, false };
            }
        }

        /// <summary>
        /// Is mapping view.
        /// </summary>
        public bool IsMappingView
        {
            get { return _isMappingView; }
            set
            {
                // The guard raises IsMappingView only when the flag actually changes.
                if (_isMappingView != value)
                {
                    _isMappingView = value;
                    RaisePropertyChanged("IsMappingView");
                }
            }
        }

        #endregion
    }
}
