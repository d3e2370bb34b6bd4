/*
 * Builds and wires the program workspace controller, then exposes view-slot titles, rising/falling
 * paste checks and MAST POU creation. The constructor resolves services from the global service
 * locator. It subscribes to application, project, CPU, user-settings, PLC-object and
 * POU-collection events, and creates the task, mapping, memory, watch-list and element-properties
 * view models. It also starts the three view slots empty. Adding a MAST POU locks async
 * operations, inserts the POU into the project's MastPous inside a Begin/End bracket of
 * program-tree changes, and gives a new POU a first rung with validation turned off. It then
 * selects the POU's controller, runs label/subroutine and POU/rung validation, and unlocks. The
 * rising/falling checks count such elements in rungs to be pasted and compare each kind against a
 * shared limit.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.ElementProperties;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
    using JaldeMex.Automation.SoMachineBasic.Business.Services;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;

    /// <summary>
    ///     Controller class the Program workspace.
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        #region Properties

        /// <summary>
        /// Get the titles of all opened views.
        /// </summary>
        public string[] ViewsTitle
        {
            get
            {
                // The workspace has three view slots, indexed 0 to 2, and the loop reads
                // DisplayedViews at each of them, so that collection must hold at least three
                // entries; the constructor fills _displayedView with exactly three.
                var result = new string[3]; //one element for every view slot

                for (int i = 0; i < 3; ++i)
                {
                    // Item1 of each slot tuple is the view type; the tuple's string part is not
                    // used for the title.
                    var viewType = DisplayedViews[i].Item1;
                    switch (viewType)
                    {
                        case WorkspaceViewType.Debug:
                            result[i] = LocalizationResources.debugHeader;
                            break;
                        case WorkspaceViewType.WatchList:
                            // A watch-list slot with no selected watch list falls back to the
                            // default header rather than a list name.
                            if (_watchListController.SelectedWatchList == null)
                            {
                                result[i] = LocalizationResources.defaultHeader;
                            }
                            else
                            {
                                result[i] = WatchListController.SelectedWatchList.Entity.Name;
                            }
                            break;
                        case WorkspaceViewType.Mapping:
                            // The mapping header is formatted with the current culture from the
                            // text of _selectedMappingType, which the constructor sets to
                            // ProgramTreeItemType.None.
                            result[i] = string.Format(System.Globalization.CultureInfo.CurrentCulture, LocalizationResources.mappingHeader, ProgramTreeItemTypeHelper.ToString(_selectedMappingType));
                            break;
                        case WorkspaceViewType.TaskFast:
                            result[i] = LocalizationResources.taskFastHeader;
                            break;
                        case WorkspaceViewType.TaskMast:
                            result[i] = LocalizationResources.taskMastHeader;
                            break;
                        case WorkspaceViewType.CpuBehavior:
                            result[i] = LocalizationResources.cpuBehaviorHeader;
                            break;
                        case WorkspaceViewType.CrossReferences:
                            result[i] = LocalizationResources.headerCrossRef;
                            break;
                        case WorkspaceViewType.Symbols:
                            result[i] = LocalizationResources.headerSymbolList;
                            break;
                        case WorkspaceViewType.MemoryConsumption:
                            result[i] = LocalizationResources.headerMemoryConsumption;
                            break;
                        case WorkspaceViewType.UserFunction:
                            result[i] = LocalizationResources.headerUserFunction;
                            break;
                        case WorkspaceViewType.UserFunctionBlock:
                            result[i] = LocalizationResources.headerUserFunctionBlock;
                            break;
                        case WorkspaceViewType.ElementProperties:
                            result[i] = LocalizationResources.headerElementPropertiesReference;
                            break;
                        // Any view type not listed above, including None, gets the default header.
                        default: //WorkspaceViewType.None
                            result[i] = LocalizationResources.defaultHeader;
                            break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Get IsDragAllowed property.
        /// </summary>
        public bool IsDragAllowed
        {
            get
            {
                // Dragging is allowed only when both the cancel-all and apply-all commands report
                // they cannot execute and the application context allows editing the
                // configuration.
                return !this.CancelAllCommandCanExecute() && !this.ApplyAllCommandCanExecute() && ApplicationContext.CanEditConfiguration;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the MAST pous collection is empty.
        /// </summary>
        public bool IsMastEmpty
        {
            // True when the project's MastPous collection has no elements.
            get { return !CurrentProject.SoftwareConfiguration.MastPous.Any(); }
        }

        /// <summary>
        /// Get list of sr numbers available.
        /// </summary>
        public ObservableCollection<int> AvailableSrNumbers
        {
            get
            {
                // Returns the single collection created in the constructor, so bound views keep
                // seeing later changes to it.
                return _availableSrNumbers;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the rungs informations are displayed or not.
        /// </summary>
        public bool ShowRungsInformations
        {
            get { return _showRungsInformations; }

            set
            {
                _showRungsInformations = value;
                // The notification is raised on every set, even when the value is unchanged.
                RaisePropertyChanged("ShowRungsInformations");
            }
        }

        /// <summary>
        /// Gets WatchlistExportViewModel.
        /// </summary>
        public WatchlistExportViewModel WatchlistExportViewModel
        {
            get { return _watchlistExportViewModel; }
        }

        /// <summary>
        /// Gets WatchlistImportViewModel of Watch List Import.
        /// </summary>
        public WatchlistImportViewModel WatchlistImportViewModel
        {
            get { return _watchlistImportViewModel; }
        }

        /// <summary>
        /// Gets a value indicating whether or not the toolbar is focused.
        /// </summary>
        protected bool IsToolbarFocused
        {
            get { return _isToolbarFocused; }
        }

        /// <summary>
        /// Gets an element indicating if all data objects are valids.
        /// </summary>
        public bool AreAllDataObjectsValid
        {
            // All returns true for an empty sequence, so having no data object view models counts
            // as all valid.
            get { return _allDataObjectsVm.All(objectVm => objectVm.IsValid); }
        }

        private void UserSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when the MultipleViews setting is now off and slot index 1 is occupied; it
            // then closes slot "2" before slot "1", leaving the first slot open.
            if (e.PropertyName == "MultipleViews" && _displayedView[1].Item1 != WorkspaceViewType.None && !JaldeMex.Automation.SoMachineBasic.Entities.UserSettings.Instance.MultipleViews)
            {
                this.CloseViewCommandExecute("2");
                this.CloseViewCommandExecute("1");
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramWorkspaceController"/> class
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Business.Services.Program.IDebugMessageService>()", Justification = "The argument is in fact Validated")]
        public ProgramWorkspaceController()
        {
            // These services come from ServiceLocator.Current at construction, so the locator must
            // already be configured when the controller is created.
            this._managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            this._codeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
            this._undoManager = ServiceLocator.Current.GetInstance<IUndoManager>();
            this._availableSrNumbers = new ObservableCollection<int>();

            ///// Subscribe to the collection change event
            SoMachineBasicContext.Instance.PlcObjects.BaseEntityCollectionChanged += this.OnBaseEntityCollectionChanged;

            // These handlers attach the controller to the shared application context, current
            // project, CPU and user settings instances for as long as those objects keep the
            // subscription.
            ApplicationContext.PropertyChanged += this.ApplicationContextOnPropertyChanged;
            CurrentProject.PropertyChanged += this.CurrentProjectOnPropertyChanged;
            CurrentProject.HardwareConfiguration.Plc.Cpu.PropertyChanged += this.OnCpuPropertyChanged;

            UserSettings.Instance.PropertyChanged += this.UserSettingsPropertyChanged;

            // The six POU collection handlers are attached before AddPous runs.
            this.SubcribePousCollectionChanged();
            this.AddPous();

            ///// Mapping and allocation related object initialization
            _objectRepresentation = new IoObjectRepresentation();

            ///// Task
            _fastTaskViewModel = new FastTaskViewModel(CurrentProject.SoftwareConfiguration.FastTask);
            // Each task and CPU behavior view model wraps the matching entity of the current
            // project's software configuration.
            _mastTaskViewModel = new MastTaskViewModel(CurrentProject.SoftwareConfiguration.MastTask);
            _cpuBehaviorViewModel = new CpuBehaviorViewModel(CurrentProject.SoftwareConfiguration.CpuBehavior);

            // This collection is created empty and then handed to the PTO allocation view model,
            // so both share the same instance; AreAllDataObjectsValid reads it too.
            _allDataObjectsVm = new ObservableCollection<IDataConfigurationViewModel>();
            _mappingViewModels = new List<MappingViewModel>();
            _selectedMappingType = ProgramTreeItemType.None;
            _memoryAllocationViewModel = new MemoryAllocationViewModel();
            _memoryObjectRepresentation = new MemoryObjectRepresentation();

            ///// Initialize pto objects allocation
            _ptoObjectsAllocationViewModel = new PtoObjectsAllocationViewModel(CurrentProject, _allDataObjectsVm, SelectedProgramTreeItemType);

            ///// Initialize pou
            _pouControllers = new ObservableCollection<PouController>();
            // The read-only wrapper sits over _pouControllers itself, so it reflects every later
            // add or remove.
            _pouControllersReadOnly = new ReadOnlyObservableCollection<PouController>(_pouControllers);
            _pouControllers.CollectionChanged += PouControllersOnCollectionChanged;

            _selectedPous = new ObservableCollection<PouController>();

            ///// Initialize watchlist
            _watchListController = new WatchListController(false);
            // ViewsTitle reads the selected watch list's name, so any change to the watch lists
            // refreshes the titles.
            _watchListController.WatchListsChanged += (s, e) =>
            {
                this.RaisePropertyChanged("ViewsTitle");
            };

            _watchListController.PropertyChanged += (s, e) =>
            {
                // Only a change of the selected watch list triggers a title refresh; other
                // property changes are ignored.
                if (e.PropertyName == "SelectedWatchList")
                {
                    this.RaisePropertyChanged("ViewsTitle");
                }
            };

            ///// Initialize controller for both instance and retain import and export
            _constantImportExportController = new ConstantImportExportController(this);

            ///// Programm validation service
            ProgramValidationService.ReloadProjectRequested += this.OnReloadProjectRequested;

            ///// Debug Service and message view
            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
            // Selection changes in the debug message service are routed to this controller.
            _debugMessageService.OnDebugMessageSelectionChanged += this.OnDebugMessageSelectionChanged;

            _selectedDataObjects = new ObservableCollection<IDataConfigurationViewModel>();

            _elementPropertiesController = new ElementPropertiesController(this);

            _constantStringAssistantViewModel = new ConstantStringAssistantViewModel(this);

            _watchlistExportViewModel = new WatchlistExportViewModel();
            _watchlistImportViewModel = new WatchlistImportViewModel();

            _showRungsInformations = true;
            // All three slots start as None with an empty string, so ViewsTitle initially returns
            // the default header three times.
            this._displayedView = new[] { new Tuple<WorkspaceViewType, string>(WorkspaceViewType.None, ""), new Tuple<WorkspaceViewType, string>(WorkspaceViewType.None, ""), new Tuple<WorkspaceViewType, string>(WorkspaceViewType.None, ""), };
            // No slot starts in a popup.
            this._displayedViewInPopup = new[] { false, false, false };
            // The first slot takes the star size and the other two take Auto.
            this._viewsRatio = new[] { "*", "Auto", "Auto" };
        }

        #region Event management
        
        /// <summary>
        /// Unsubscribes events on Maintenance pou's collection
        /// </summary>
        public void UnsubcribePousCollectionChanged()
        {
            // Removes exactly the six handlers that SubcribePousCollectionChanged adds. Calling
            // subscribe twice without this in between attaches each handler twice, because C#
            // events keep duplicates.
            CurrentProject.SoftwareConfiguration.MastPous.CollectionChanged -= this.OnMastPousCollectionChanged;
            CurrentProject.SoftwareConfiguration.PeriodicPous.CollectionChanged -= this.OnPeriodicPousCollectionChanged;
            CurrentProject.SoftwareConfiguration.EventPous.CollectionChanged -= this.OnEventPousCollectionChanged;
            CurrentProject.SoftwareConfiguration.FreePous.CollectionChanged -= this.OnFreePousCollectionChanged;
            CurrentProject.SoftwareConfiguration.UserFunctionPous.CollectionChanged -= this.OnUserFunctionPousCollectionChanged;
            CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.CollectionChanged -= this.OnUserFunctionBlockPousCollectionChanged;
        }

        /// <summary>
        /// Subscribes events on Maintenance pou's collection
        /// </summary>
        public void SubcribePousCollectionChanged()
        {
            CurrentProject.SoftwareConfiguration.MastPous.CollectionChanged += this.OnMastPousCollectionChanged;
            CurrentProject.SoftwareConfiguration.PeriodicPous.CollectionChanged += this.OnPeriodicPousCollectionChanged;
            CurrentProject.SoftwareConfiguration.EventPous.CollectionChanged += this.OnEventPousCollectionChanged;
            CurrentProject.SoftwareConfiguration.FreePous.CollectionChanged += this.OnFreePousCollectionChanged;
            CurrentProject.SoftwareConfiguration.UserFunctionPous.CollectionChanged += this.OnUserFunctionPousCollectionChanged;
            CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.CollectionChanged += this.OnUserFunctionBlockPousCollectionChanged;
        }
        
        #endregion

        #region Rising and falling Services

        /// <summary>
        /// Indicate a falling or rising paste is valid
        /// </summary>
        /// <param name="elementType">Element type</param>
        /// <param name="numberToAdd">Number of instruction to paste</param>
        /// <returns>true if is valid, false else</returns>
        public bool CanAddRisingFalling(ProgramElementTypes elementType, int numberToAdd)
        {
            // The rising/falling handler is resolved on every call, so the counts are current at
            // call time.
            var risingFallingHandler = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();
            if (elementType == ProgramElementTypes.Rising)
            {
                // Example: with 5 rising indexes in use and 3 to add, the paste is allowed only if
                // 8 does not exceed RisingFallingLimitation.
                return risingFallingHandler.RisingIndexesCount + numberToAdd <= PlcObjectLimitationConstants.RisingFallingLimitation;
            }

            // Any element type other than Rising or Falling always passes; a falling element is
            // checked against the same limit as a rising one, using the falling count.
            return elementType != ProgramElementTypes.Falling ||
                   risingFallingHandler.FallingIndexesCount + numberToAdd <= PlcObjectLimitationConstants.RisingFallingLimitation;
        }

        /// <summary>
        /// Check rising and falling number
        /// </summary>
        /// <param name="rungs">Rung to check</param>
        /// <returns>true if valid, false else</returns>
        private bool CheckRisingFallingNumber(IEnumerable<RungEntity> rungs)
        {
            int nbRising = 0, nbFalling = 0;

            // The input sequence is enumerated once into a list before counting.
            var pasteEntities = rungs.ToList();
            // Check stream elements
            foreach (var entity in pasteEntities)
            {
                // A rung with ladder elements is counted from those elements only; otherwise its
                // instruction lines are scanned, so no rung is counted both ways.
                if (entity.LadderElements.Any())
                {
                    nbRising += entity.LadderElements.Count(ladder => ladder.ElementType == ProgramElementTypes.Rising);
                    nbFalling += entity.LadderElements.Count(ladder => ladder.ElementType == ProgramElementTypes.Falling);
                }
                else
                {
                    // None stream elements
                    nbRising += entity.InstructionLines.Count(line => InstructionConstants.IsRising(line.InstructionLine));
                    // InstructionConstants decides from each line's text whether it is a rising or
                    // a falling instruction.
                    nbFalling += entity.InstructionLines.Count(line => InstructionConstants.IsFalling(line.InstructionLine));
                }
            }

            // Get all rising and falling in clipboard
            if (!CanAddRisingFalling(ProgramElementTypes.Rising, nbRising))
            {
                return false;
            }

            if (!CanAddRisingFalling(ProgramElementTypes.Falling, nbFalling))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get rising falling paste error
        /// </summary>
        /// <param name="rungEntities">Rung entities to paste</param>
        /// <returns>Paste error</returns>
        public string GetRisingFallingPasteError(List<RungEntity> rungEntities)
        {
            // Returns null when the rungs fit within the limits; otherwise it returns the
            // localized error message with the limit value filled in.
            if (!this.CheckRisingFallingNumber(rungEntities))
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, LocalizationResources.TooManyRisingFallingError, PlcObjectLimitationConstants.RisingFallingLimitation);
            }

            return null;
        }

        #endregion

        #region Pou Management
        /// <summary>
        /// Add a new MAST POU executed
        /// </summary>
        public void AddNewMastPouCommandExecute()
        {
            // The plain add command always creates a Ladder POU.
            this.AddNewMastPou(LanguageType.Ladder);
        }

        /// <summary>
        /// Add a new GRAFCET MAST POU executed action
        /// </summary>
        public void AddNewGrafcetMastPouCommandExecute()
        {
            AddNewGrafcetPou();
        }

        /// <summary>
        /// Adds a new MAST pou.
        /// </summary>
        public void AddNewMastPou(LanguageType language, int index=-1)
        {
            // Ladder and instruction list share the IL/Ladder path; Grafcet goes to its own path,
            // and any other language adds nothing.
            if (language == LanguageType.Ladder || language == LanguageType.InstructionList)
            {
                this.AddNewIlLadderMastPou(language, index);
            }
            else if (language == LanguageType.Grafcet)
            {
                this.AddNewGrafcetPou(index);
            }
        }

        /// <summary>
        /// Add a new MAST IL or Ladder POU.
        /// </summary>
        /// <param name="language">The pou language</param>
        /// <param name="index">The new index in pou tree</param>
        public void AddNewIlLadderMastPou(LanguageType language, int index = -1)
        {
            // The lock is held while the POU is added and validated; UnlockOperation runs only
            // after validation returns.
            AsyncHelper.LockOperation();
            IlLadderPou mastPouAdded = this.AddIlLadderMastPou(null, language, index);
            // The new POU's controller becomes the selected one before validation runs.
            SelectedPouController = GetPouController(mastPouAdded);
            // Validation runs after the add, covering labels/subroutines and POUs/rungs. This is
            // why the first rung can be added with validation disabled.
            _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);
            AsyncHelper.UnlockOperation();
        }

        /// <summary>
        /// Add a new MAST IL or Ladder POU.
        /// </summary>
        /// <param name="mastPou">The new pou to add</param>
        /// <param name="language">The pou language</param>
        /// <param name="index">The new index in pou tree</param>
        /// <returns>The new IL or Ladder pou</returns>
        public IlLadderPou AddIlLadderMastPou(IlLadderPou mastPou, LanguageType language, int index = -1)
        {
            bool isNewPou = mastPou == null;
            // A negative index takes the configuration's next POU index and appends the POU. Index
            // n gives a POU index of n + 1 and inserts at list position n; for example, index 0
            // gives POU index 1 at position 0.
            int indexToAdd = (index < 0 ? CurrentProject.SoftwareConfiguration.GetNextPouIndex() : index + 1);

            if (mastPou == null)
            {
                // A null argument means a new POU: it gets the default localized name, the
                // requested language and the ladder column count from user data.
                mastPou = new IlLadderPou(LocalizationResources.DefaultPouName) { LanguageType = language, ColumnCount = UserDataHelper.RetrieveLadderColumnCount() };
            }

            mastPou.UpdatePouIndex(indexToAdd);

            // BeginAddMastPou and EndAddMastPou bracket the collection change and the tree update,
            // so the tree sees one grouped addition.
            ProgramTreeControllerChanges.BeginAddMastPou();

            if (index < 0)
            {
                // Appending fires the MastPous collection-changed handler subscribed in the
                // constructor.
                CurrentProject.SoftwareConfiguration.MastPous.Add(mastPou);
            }
            else
            {
                CurrentProject.SoftwareConfiguration.MastPous.Insert(index, mastPou);
            }

            ProgramTreeControllerChanges.AddMastPou(mastPou, index);

            // The POU controller is looked up after the POU is added to MastPous.
            IlLadderController mastPouController = GetPouController(mastPou);

            // While a project is loading, the controller's symbol and comment display flags are
            // left unchanged.
            if (!_isProjectLoading)
            {
                mastPouController.DisplaySymbols = true;
                mastPouController.DisplayComments = true;
            }

            // Add rung on new MAST Pou
            if (isNewPou)
            {
                // For a new POU only, the current DisableValidation value is saved, validation is
                // switched off while the first rung is added, and the saved value is restored. A
                // POU passed in by the caller gets no extra rung.
                bool oldValue = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
                AddRung(mastPou.Id);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = oldValue;
            }

            // Every rung controller of the POU recomputes its position, which covers POUs passed
            // in with rungs already present.
            foreach (var rungControllerPou in mastPouController.Rungs)
            {
                rungControllerPou.UpdatePositionInPou();
            }

            ProgramTreeControllerChanges.EndAddMastPou();

            // Returns the POU actually added, either the one passed in or the newly created one.
            return mastPou;
        }

        /// <summary>
        /// Add a new GRAFCET MAST POU.
        /// </summary>
        public void AddNewGrafcetPou(int index=-1)
        {
            AsyncHelper.LockOperation();
            // Follows the same lock, add, select, validate and unlock sequence as the IL/Ladder
            // path, but creates a Grafcet POU.
            GrafcetPou mastPouAdded = this.AddGrafcetPou(null, index);
            SelectedPouController = GetPouController(mastPouAdded);
            _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);
            AsyncHelper.UnlockOperation();
        }
        #endregion
    }
}
