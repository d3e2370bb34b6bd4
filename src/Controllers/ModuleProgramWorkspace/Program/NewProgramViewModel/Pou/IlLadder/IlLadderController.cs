/*
 * Controller for one program unit whose rungs can each be edited as ladder or IL. It mirrors the
 * unit's rung entities as a list of RungController objects kept in the same order. It hooks each
 * rung's events so that edits feed debug messages, descriptor usage tracking and validation. It
 * keeps an ordered rung selection whose last entry is the current rung. Adding, pasting, deleting
 * and moving rungs change the entity collection, whose handler rebuilds the controller list,
 * indexes and unit status. It also owns the grid's shared column count, ladder cell selection with
 * keyboard moves and floating elements, and conversion between the two languages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Drawer;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Clipboard;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Drawers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Command;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Drawers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Common.Configuration;
using JaldeMex.Automation.SoMachineBasic.Entities.Product;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder
{
    public partial class IlLadderController : PouController
    {
        #region Event Handler

        /// <summary>
        /// Raised by the SelectedTool setter only after both the field and the editor context hold
        /// the new tool.
        /// </summary>
        public event EventHandler SelectedToolChanged;

        public EventHandler<Controllers.ModuleProgramWorkspace.Events.ProgramLadderToolbarEventArgs> OpenLadderMenuRequested;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the entity given to the constructor; the backing field is readonly, so it never
        /// changes for this controller.
        /// </summary>
        public IlLadderPou Pou
        {
            get { return _pou; }
        }

        #endregion

        #region Commands

        /// <summary>
        ///     To add a new Rung at the end of the selected pou
        /// </summary>
        public ICommand AddNewRungCommand
        {
            get
            {
                // Each command is built on first access and cached, so every binding gets the same
                // instance and its can-execute delegate.
                return _addNewRungCommand ?? (_addNewRungCommand = new RelayCommand(
                                                                       AddNewRungCommandExecute,
                                                                       AddNewRungCommandCanExecute
                                                                       ));
            }
        }

        /// <summary>
        ///     To Delete the selected Rung
        /// </summary>
        public ICommand DeleteSelectedRungCommand
        {
            get
            {
                return _deleteSelectedRungCommand ?? (_deleteSelectedRungCommand = new RelayCommand(
                                                                                       DeleteSelectedRungCommandExecute,
                                                                                       DeleteSelectedRungCommandCanExecute
                                                                                       ));
            }
        }

        public ICommand InsertRungCommand
        {
            get
            {
                // Insertion uses the current rung's index as the list position, so this command
                // needs a current rung (see InsertRungCommandCanExecute).
                return _insertRungCommand ?? (_insertRungCommand = new RelayCommand(
                                                                       InsertRungCommandExecute,
                                                                       InsertRungCommandCanExecute
                                                                       ));
            }
        }

        /// <summary>
        ///     List of Rungs in the pou
        /// </summary>
        public ObservableCollection<RungController> Rungs
        {
            // Kept in the same order as the unit's RungEntities by
            // OnRungEntitiesCollectionChanged; index-based moves and lookups elsewhere rely on
            // that.
            get { return _rungControllers; }
        }

        /// <summary>
        ///     To change the selected Rung
        /// </summary>
        public RungController SelectedRung
        {
            // The current rung is the most recently added entry of the selection; an empty
            // selection gives null.
            get { return _selectedRungs.LastOrDefault(); }
            set
            {
                // Only a different rung triggers SelectRung. That replaces any multi-selection and
                // may send or veto online changes of the rung being left.
                if (SelectedRung != value)
                {
                    SelectRung(value);
                }
            }
        }

        /// <summary>
        /// Ordered by when rungs joined the selection, not by rung index; the last entry is
        /// SelectedRung.
        /// </summary>
        public ObservableCollection<RungController> SelectedRungs
        {
            get { return _selectedRungs; }
        }

        /// <summary>
        ///     Gets the minimum column needed in the grid
        /// </summary>
        public int MinColumnNeeded
        {
            get
            {
                // With no rungs the minimum is 0, which UpdateColumnCount treats as "adopt the
                // stored user setting".
                if (!_rungControllers.Any())
                {
                    return 0;
                }
                // One more than the largest value any rung's view model reports. For example,
                // rungs reporting 8 and 11 give 12.
                return _rungControllers.Max(r => r.RungViewModel.MinColumnNeeded()) + 1;
            }
        }

        /// <summary>
        ///     Get or set the Column Count of the Pou
        /// </summary>
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                // The equality check stops a loop. Raising ColumnCount runs OnPropertyChanged,
                // which writes the value to the pou. The pou's own notification comes back through
                // IlLadderRepresentationOnPropertyChanged with the same value and ends here.
                if (_columnCount != value)
                {
                    _columnCount = value;
                    RaisePropertyChanged("ColumnCount");
                }
            }
        }

        public bool ShowShortcutKeys
        {
            get { return _showShortcutKeys; }
            set
            {
                // Raises the notification even when the value has not changed.
                _showShortcutKeys = value;
                RaisePropertyChanged("ShowShortcutKeys");
            }
        }

        public ShortcutSet ShortcutSet
        {
            get { return LadderSettings.ShortcutSet; }
        }

        public bool DisplaySymbols
        {
            get { return _displaySymbols; }
            set
            {
                _displaySymbols = value;
                // Pushes the unit-wide flag to every rung that differs.
                // OnCollectionChangedRungControllers reassigns it after each rung list change, so
                // newly added rungs follow the unit setting.
                foreach (var controller in _rungControllers.Where(r => r.DisplaySymbols != value))
                {
                    controller.DisplaySymbols = value;
                }

                RaisePropertyChanged("DisplaySymbols");
            }
        }

        public bool DisplayComments
        {
            get { return _displayComments; }
            set
            {
                _displayComments = value;
                // Same propagation as DisplaySymbols, applied to the comment flag.
                foreach (var controller in _rungControllers.Where(r => r.DisplayComments != value))
                {
                    controller.DisplayComments = value;
                }

                RaisePropertyChanged("DisplayComments");
            }
        }

        public bool IsOneRungInLadder
        {
            // Compares a rung's language name with the localized resource string, the same string
            // rungs report as SelectedLanguage.
            get { return _rungControllers.Any(r => r.SelectedLanguage == LocalizationResources.LadderLanguage); }
        }

        public bool IsOneRungInIl
        {
            get { return _rungControllers.Any(r => r.SelectedLanguage == LocalizationResources.ILLanguage); }
        }

        public bool IsHexadecimal
        {
            get { return ApplicationContext.AreMonitoredValuesInHexadecimal; }
        }

        public string UpdateTooltipRequired
        {
            get
            {
                // Always returns an empty string; OnLadderSettingsChanged raises a notification
                // for this property when the shortcut set changes.
                return string.Empty;
            }
        }

        public ProgramElementTypes SelectedTool
        {
            get { return _selectedTool; }
            set
            {
                // Nothing below runs unless the tool actually changes, so SelectedToolChanged
                // fires at most once per distinct value.
                if (_selectedTool != value)
                {
                    _selectedTool = value;
                    RaisePropertyChanged("SelectedTool");
                    // Placing and connection tools clear every ladder selection. Zoom and Select
                    // keep only the last selected element of each rung. None, and any value not
                    // listed, leaves selections as they are.
                    switch (_selectedTool)
                    {
                        case ProgramElementTypes.NormallyOpened:
                        case ProgramElementTypes.NormallyClosed:
                        case ProgramElementTypes.InvertedPower:
                        case ProgramElementTypes.Assign:
                        case ProgramElementTypes.SetBit:
                        case ProgramElementTypes.FallingEdge:
                        case ProgramElementTypes.RisingEdge:
                        case ProgramElementTypes.Jump:
                        case ProgramElementTypes.Call:
                        case ProgramElementTypes.Return:
                        case ProgramElementTypes.Reset:
                        case ProgramElementTypes.Stop:
                        case ProgramElementTypes.Negation:
                        case ProgramElementTypes.JumpBackward:
                        case ProgramElementTypes.Equal:
                        case ProgramElementTypes.Plus:
                        case ProgramElementTypes.Minus:
                        case ProgramElementTypes.Multiply:
                        case ProgramElementTypes.Divide:
                        case ProgramElementTypes.Power:
                        case ProgramElementTypes.Function:
                        case ProgramElementTypes.FunctionBlock:
                        case ProgramElementTypes.ShiftLeft:
                        case ProgramElementTypes.ShiftRight:
                        case ProgramElementTypes.And:
                        case ProgramElementTypes.Or:
                        case ProgramElementTypes.Xor:
                        case ProgramElementTypes.Not:
                        case ProgramElementTypes.Rotate:
                        case ProgramElementTypes.LowerOrEqual:
                        case ProgramElementTypes.LowerThan:
                        case ProgramElementTypes.GreaterOrEqual:
                        case ProgramElementTypes.GreaterThan:
                        case ProgramElementTypes.Different:
                        case ProgramElementTypes.SquareRoot:
                        case ProgramElementTypes.Modulo:
                        case ProgramElementTypes.LosDesigner:
                        case ProgramElementTypes.Comment:
                        case ProgramElementTypes.HorizontalConnection:
                        case ProgramElementTypes.VerticalConnection:
                        case ProgramElementTypes.RightVerticalConnection:
                        case ProgramElementTypes.LeftVerticalConnection:
                            UnselectAllLadderItems();
                            break;
                        case ProgramElementTypes.Zoom:
                        case ProgramElementTypes.Select:
                            UnselectAllButOneLadderItems();
                            break;
                        case ProgramElementTypes.None:
                            break;
                    }

                    // The editor context is updated before the event fires, so handlers and
                    // IsBranchingEnabled already see the new tool.
                    ProgramEditorContext.SelectedTool = _selectedTool;

                    if (SelectedToolChanged != null)
                    {
                        SelectedToolChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool IsExtendedSelectionActivated
        {
            get { return _isExtendedSelectionActivated; }
        }

        public bool IsMultiSelectionActivated
        {
            get { return _isMultiSelectionActivated; }
        }

        public bool IsBranchMode
        {
            get { return _isBranchMode; }
            set
            {
                if (_isBranchMode != value)
                {
                    _isBranchMode = value;
                    RaisePropertyChanged("IsBranchMode");
                }
            }
        }

        #endregion
        
        #region Members

        #region Commands

        // ReSharper disable once InconsistentNaming
        private readonly ObservableCollection<RungController> _rungControllers; // ReSharper restore InconsistentNaming

        /// <summary>
        /// Calls in this class pair StackDeactivation with UnStackDeactivation using the same flag,
        /// including before early returns, so dirty tracking is suspended only around internal
        /// edits.
        /// </summary>
        private readonly IProjectDirtyService _dirtyService;

        /// <summary>
        ///     Service to manage the program validation
        /// </summary>
        protected readonly IProgramValidationService _programValidationService;

        /// <summary>
        ///     Service to manage the debug messages
        /// </summary>
        protected readonly IDebugMessageService _debugMessageService;

        /// <summary>
        /// Its stack is cleared before language conversion, both per rung and for the whole unit,
        /// and after an online rung delete completes.
        /// </summary>
        private readonly IUndoManager _undoManager;

        /// <summary>
        /// Supplies the workspace view used for confirmations and prompts, and its connection
        /// controller, which performs online sends, undo and deletes.
        /// </summary>
        private readonly IProgramWorkspaceController _programController;

        private ICommand _addNewRungCommand;

        private ICommand _deleteSelectedRungCommand;

        private ICommand _insertRungCommand;

        #endregion

        #region Other properties

        private readonly IlLadderPou _pou;
        /// <summary>
        /// IlLadder when built through the public constructor; subclasses pass their own type. The
        /// type changes index numbering, the online add rules and the online delete rules.
        /// </summary>
        private readonly PouType _pouType;

        /// <summary>
        /// Set by SelectRung when leaving a ladder rung is vetoed. While set, SelectRung skips its
        /// online-change check once and clears it. RestoreRung also clears it before reselecting.
        /// </summary>
        private bool _rungControllerselectionCancelled = false;
        /// <summary>
        /// While set, the next language-change notification only clears it and undoes no
        /// conversion. Element removals also skip rung validation while it is set.
        /// </summary>
        private bool _rungLanguageSelectionCancelled = false;

        /// <summary>
        ///     Light weight UI property for ladder view
        /// </summary>
        private bool _showShortcutKeys = false;

        /// <summary>
        ///     Flag indicating if the symbols of all instructions contained in the pou should be displayed
        /// </summary>
        private bool _displaySymbols = false;

        /// <summary>
        ///     Flag indicating if the comments of all instructions contained in the pou should be displayed
        /// </summary>
        private bool _displayComments = false;

        /// <summary>
        /// Ordered selection. The last entry is the current rung, and the multiselect mode of
        /// SelectRung appends to it.
        /// </summary>
        private readonly ObservableCollection<RungController> _selectedRungs;

        /// <summary>
        /// Copy of the pou's ColumnCount, kept in sync both ways through the two property change
        /// handlers.
        /// </summary>
        private int _columnCount;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Creating this Pou controller
        /// </summary>
        /// <param name="pou"></param>
        /// <param name="isStaticController">Whether or not the constructor should be static (no updates when entities are added/removed)</param>
        public IlLadderController(IlLadderPou pou, bool isStaticController = false)
            : this(pou, PouType.IlLadder, isStaticController)
        {
        }

        /// <summary>
        /// Creating this Pou controller
        /// </summary>
        /// <param name="pou"></param>
        /// <param name="pouType"></param>
        /// <param name="isStaticController">Whether or not the constructor should be static (no updates when entities are added/removed)</param>
        protected IlLadderController(IlLadderPou pou, PouType pouType, bool isStaticController = false) : base(pou, isStaticController)
        {
            // Every dependency comes from the service locator, so a configured locator is required
            // before any controller is built.
            _dirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>();
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
            _undoManager = ServiceLocator.Current.GetInstance<IUndoManager>();
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();

            _pou = pou;
            _pouType = pouType;
            // The field is assigned directly, so no ColumnCount notification or write-back to the
            // pou happens during construction.
            _columnCount = _pou.ColumnCount;
            _selectedRungs = new ObservableCollection<RungController>();
            _selectedRungs.CollectionChanged += SelectedRungsOnCollectionChanged;

            // UnsubscribeEvent removes these handlers again. Until then the shared settings and
            // application context keep a reference to this controller.
            PropertyChanged += OnPropertyChanged;
            ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;
            LadderSettings.ShortcutSetChanged += OnLadderSettingsChanged;
            _pouViewModel = new IlLadderPouViewModel(_pou, pouType);
            // Each of these four view-model subscriptions is detached in UnsubscribeEvent.
            _pouViewModel.Renaming += PouViewModelOnRenaming;
            _pouViewModel.RenamingComment += PouViewModelOnRenamingComment;
            _pouViewModel.SubroutineNumberChanging += PouViewModelOnSubroutineNumberChanging;
            _pouViewModel.SubroutineNumberChanged += PouViewModelOnSubroutineNumberChanged;

            // Comments start visible and symbols start hidden. OnCollectionChangedRungControllers
            // pushes both flags to every rung it sees.
            _displayComments = true;

            _rungControllers = new ObservableCollection<RungController>();
            
            
            // A static controller never observes later changes. Rung controller additions are not
            // hooked, so its rungs never reach the rung event handlers, and entity collection
            // changes are not mirrored.
            if (!_isStaticController)
            {
                _rungControllers.CollectionChanged += OnCollectionChangedRungControllers;
            }

            // Initial controllers are built with validate set to false, so loading a unit adds no
            // debug messages and runs no validation. When not static, each Add still passes
            // through OnCollectionChangedRungControllers and gets its event handlers.
            foreach (RungEntity rungEntity in _pou.RungEntities)
            {
                var rungController = CreateRungController(rungEntity, this, false);
                _rungControllers.Add(rungController);
            }

            if (!_isStaticController)
            {
                // Subscribed only after the initial fill, so the existing entities are not turned
                // into controllers a second time.
                _pou.RungEntities.CollectionChanged += OnRungEntitiesCollectionChanged;
            }
            _pou.PropertyChanged += IlLadderRepresentationOnPropertyChanged;

            // Computes PouStatus from the rung statuses straight away; an empty unit therefore
            // starts as Error.
            UpdateStatus();
        }

        #endregion

        #region Methods

        private void SelectedRungsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
        }

        private void OnCollectionChangedRungControllers(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset event carries no removed items, so handlers are detached from whatever the
            // collection still holds. After Clear that is nothing, which is why
            // OnRungEntitiesCollectionChanged detaches every controller before clearing.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (RungController controller in _rungControllers)
                {
                    UnregisterToRungHandlers(controller);
                }
            }
            else
            {                    
                // Old items are detached before new ones are attached. A Move lists the same
                // controller in both, so it ends with exactly one subscription to each handler.
                if (e.OldItems != null)
                {
                    foreach (object item in e.OldItems)
                    {
                        RungController rungController = item as RungController;
                        if (rungController != null)
                        {
                            UnregisterToRungHandlers(rungController);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (object item in e.NewItems)
                    {
                        RungController rungController = item as RungController;
                        if (rungController != null)
                        {
                            rungController.ElementConfigurationChanged += OnLadderElementConfigurationChanged;
                            rungController.ElementAdded += OnLadderElementAdded;
                            rungController.ElementRemoved += OnLadderElementRemoved;
                            rungController.LanguageSelectionChanged += OnLanguageSelectionChanged;
                            rungController.ApplyMappingChangesRequested += OnApplyMappingChangesRequested;
                            rungController.ElementDescriptorChanging += OnDescriptorChanging;
                            rungController.ElementInstructionChanging += OnInstructionChanging;
                            rungController.InstructionsChanged += OnIlProgramChanged;
                            rungController.OnlineModificationRequested += OnOnlineModificationRequested;
                            rungController.LabelChanged += OnRungLabelChanged;
                            rungController.PropertyChanged += OnRungControllerPropertyChanged;
                            rungController.IncreaseColumnCountRequested += OnRungIncreaseColumnCountRequested;
                        }
                    }
                }
            }
            // Reassigning the flags pushes them to any newly added rung, then the unit status is
            // recomputed for the new set of rungs.
            DisplaySymbols = _displaySymbols;
            DisplayComments = _displayComments;
            UpdateStatus();
        }

        private void OnLadderElementConfigurationChanged(object sender, Controllers.ModuleProgramWorkspace.Ladder.Events.LadderElementEventArgs e)
        {
            var rungController = sender as RungController;
            // Ignored while the validation service reports a validation in progress, and for rungs
            // that are not in ladder mode.
            if (rungController != null && rungController.IsLadderSelected && !_programValidationService.IsInValidationProcess)
            {
                bool showDebugMessage = false;
                foreach (var elementViewModel in e.LadderElements)
                {
                    // Floating elements are still being placed and get no message. Rung validation
                    // runs only if at least one placed element changed.
                    if (!elementViewModel.IsFloating)
                    {
                        showDebugMessage = true;
                        _debugMessageService.UpdateLadderMessage(rungController, elementViewModel);
                    }
                }

                if (showDebugMessage)
                {
                    _programValidationService.ValidateLadderRung(rungController);
                    // Monitored descriptors are refreshed after validation only when the
                    // application is not connected and synchronized.
                    if (!ApplicationContext.ConnectedAndSync)
                    {
                        rungController.UpdateMonitoredDescriptors();
                    }
                }
            }
        }

        private void OnApplyMappingChangesRequested(object sender, EventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                // The rung check only filters the sender; the request is passed to the workspace
                // view as is.
                _programController.AttachedView.AskApplyMappingChanges();
            }
        }

        private void OnDescriptorChanging(object sender, Controllers.ModuleProgramWorkspace.Ladder.Events.DescriptorEventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                _programController.AttachedView.AskApplyMappingChanges();
                // Usage is updated only for a non-empty descriptor. The mapping prompt above runs
                // either way.
                if (!string.IsNullOrEmpty(e.Descriptor))
                {
                    DescriptorUsageHelper.UpdateDescriptorUsage(rung, e.Descriptor, false, false, true);
                }
            }
        }

        private void OnInstructionChanging(object sender, Controllers.ModuleProgramWorkspace.Ladder.Events.InstructionEventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                _programController.AttachedView.AskApplyMappingChanges();
                // The descriptor cache is enabled just around this one binary instruction usage
                // update and switched off right after.
                DescriptorUsageHelper.UseDescriptorCacheForAllRungs(true);
                DescriptorUsageHelper.UpdateBinaryInstructionUsage(rung, e.Instruction, false, false);
                DescriptorUsageHelper.UseDescriptorCacheForAllRungs(false);
            }
        }

        private void OnLadderElementRemoved(object sender, Controllers.ModuleProgramWorkspace.Ladder.Events.LadderElementEventArgs e)
        {
            // An empty removal needs no mapping prompt, message cleanup, validation or
            // reselection.
            if (!e.LadderElements.Any())
            {
                return;
            }

            RungController rung = sender as RungController;
            if (rung != null)
            {
                _programController.AttachedView.AskApplyMappingChanges();
                // For each removed element: its debug message is dropped, and a jump or call
                // unregisters this rung from the called subroutine. Usage is then released for its
                // descriptor or, when it has none, for an operator's or comparator's instruction.
                foreach (LadderElementViewModel viewModel in e.LadderElements)
                {
                    _debugMessageService.RemoveMessage(rung, viewModel);
                    if (viewModel.IsJumpOrCall)
                    {
                        var jumpOrCallViewModel = viewModel as LadderJumpOrCallViewModel;
                        if (jumpOrCallViewModel != null && jumpOrCallViewModel.CalledSubRoutine != null)
                        {
                            Entities.Program.NewProgramModel.Pou.Subroutine subroutine = jumpOrCallViewModel.CalledSubRoutine.Pou as Entities.Program.NewProgramModel.Pou.Subroutine;
                            if (subroutine != null)
                            {
                                subroutine.RemoveCall(rung.Entity);
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(viewModel.Entity.Descriptor))
                    {
                        DescriptorUsageHelper.UpdateDescriptorUsage(rung, viewModel.Entity.Descriptor, false, true, false);
                    }
                    else if (viewModel.IsOperator)
                    {
                        var operatorViewModel = viewModel as LadderOperatorViewModel;
                        if (operatorViewModel != null)
                        {
                            DescriptorUsageHelper.UpdateBinaryInstructionUsage(rung, operatorViewModel.OperationInstruction, false, true);
                        }
                    }
                    else if (viewModel.IsComparator)
                    {
                        var comparatorViewModel = viewModel as LadderComparatorViewModel;
                        if (comparatorViewModel != null)
                        {
                            DescriptorUsageHelper.UpdateBinaryInstructionUsage(rung, comparatorViewModel.ComparisonInstruction, false, true);
                        }
                    }
                }
                // Skipped while a language switch is being rolled back.
                if (!_rungLanguageSelectionCancelled)
                {
                    _programValidationService.ValidateLadderRung(rung);
                }
                // If any non-empty element was removed, the cell of the last one is selected.
                // SelectLadderCell creates an empty placeholder there when nothing remains.
                if (e.LadderElements.Any(elem => !elem.IsEmpty))
                {
                    LadderElementViewModel latestElement = e.LadderElements.Last();
                    SelectLadderCell(latestElement.Row, latestElement.Column);
                }
            }
        }

        private void OnLadderElementAdded(object sender, Controllers.ModuleProgramWorkspace.Ladder.Events.LadderElementEventArgs e)
        {
            RungController rung = sender as RungController;
            if (rung != null)
            {
                bool showDebugMessage = false;
                foreach (LadderElementViewModel viewModel in e.LadderElements)
                {
                    // Null, floating and empty cells are skipped. Only placed, real elements get
                    // messages and trigger rung validation.
                    if (viewModel != null && !viewModel.IsFloating && !viewModel.IsEmpty)
                    {
                        showDebugMessage = true;
                        _debugMessageService.UpdateLadderMessage(rung, viewModel);
                    }
                }

                if (showDebugMessage)
                {
                    _programValidationService.ValidateLadderRung(rung);
                }
            }
        }

        private void OnLanguageSelectionChanged(object sender, Controllers.ModuleProgramWorkspace.Events.LanguageEventArgs e)
        {
            // Dirty tracking stays suspended for the whole handler and is lifted on both exits,
            // the early refusal return included.
            _dirtyService.StackDeactivation(true);
            RungController rungController = sender as RungController;
            if (rungController != null)
            {
                // Empty lines are removed before any branch, including the rollback case below.
                rungController.RemoveEmptyLines();
                // A set flag means this notification follows the rejection of a language switch.
                // The flag is cleared and no conversion runs. If the rung is back in ladder, its
                // messages from the instructions-list source are removed.
                if (_rungLanguageSelectionCancelled)
                {
                    _rungLanguageSelectionCancelled = false;
                    if (rungController.IsLadderSelected)
                    {
                        _debugMessageService.RemoveRungMessages(rungController, Controllers.ModuleProgramWorkspace.Debug.MessageSource.InstructionsList);
                    }
                }
                else
                {
                    // While connected, a rung the validation service refuses to convert gets a
                    // warning and is switched back to its old language.
                    if (ApplicationContext.IsConnected && !_programValidationService.CanRungBeConverted(rungController))
                    {
                        rungController.AttachedView
                            .Display(LocalizationResources.LadderIlConversionRungCannotBeConverted, LocalizationResources.InformationMessageTitle,
                                     JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Warning);

                        _rungLanguageSelectionCancelled = true;
                        rungController.AttachedView.SelectLanguage(e.OldLanguage);
                        // The deactivation taken at the top is undone before this early return.
                        _dirtyService.UnStackDeactivation(true);
                        return;
                    }

                    _undoManager.ClearStack();
                    var ok = rungController.IsLadderSelected
                        ? _programValidationService.BuildLadderProgram(rungController) 
                        : _programValidationService.BuildILProgram(rungController);
                    // A failed build, or a rung that cannot convert, is switched back when a view
                    // is attached and the flag marks that rollback. Otherwise a rung now in IL has
                    // its ladder content cleared.
                    if ((!rungController.CanConvert || !ok) && rungController.AttachedView != null)
                    {
                        _rungLanguageSelectionCancelled = true;
                        rungController.AttachedView.SelectLanguage(e.OldLanguage, true);
                    }
                    else if (!rungController.IsLadderSelected)
                    {
                        rungController.ClearLadder(true);
                    }

                    // The converted rung also becomes the current one, which runs the normal
                    // deselection of the previous rung.
                    SelectedRung = rungController;
                }

                // The language summary properties are re-announced on every path except the early
                // refusal return.
                RaisePropertyChanged("IsOneRungInLadder");
                RaisePropertyChanged("IsOneRungInIl");
            }
            _dirtyService.UnStackDeactivation(true);
        }

        private void OnRungIncreaseColumnCountRequested(object sender, Controllers.ModuleProgramWorkspace.Events.IncreaseColumnCountEventArgs e)
        {
            RungController rungController = sender as RungController;
            if (rungController != null)
            {
                // The shortfall is measured against the unit's current count. For example, a rung
                // needing 14 columns with ColumnCount 11 asks for 3 more; a refusal cancels the
                // rung's request.
                int missingColumns = e.NeededColumns - ColumnCount;
                e.Cancel = !IncreaseColumnsCount(missingColumns);
            }
        }

        private bool IncreaseColumnsCount(int missingColumns)
        {
            // Growth is refused without asking the user while connected and running.
            if (CurrentProject != null && ApplicationContext.IsConnected && ApplicationContext.IsRunning)
            {
                return false;
            }
            bool confirm = _programController.AttachedView.ConfirmIncreaseColumnCount();
            if (confirm)
            {
                // The unit count grows first, then every rung receives the same number of extra
                // columns, so all rungs keep one width. The ColumnCount setter also writes the new
                // count to the pou.
                ColumnCount += missingColumns;
                foreach (RungController controller in Rungs)
                {
                    controller.AddExtraColumn(missingColumns);
                }
            }

            return confirm;
        }

        private void OnIlProgramChanged(object sender, EventArgs e)
        {
            var rungController = sender as RungController;
            if (rungController != null)
            {
                // Only rungs in IL are handled here: the edited rung becomes current and its IL
                // program is validated.
                if (!rungController.IsLadderSelected)
                {
                    SelectedRung = rungController;
                    _programValidationService.ValidateIlProgram(rungController);
                }
            }
        }

        private void OnRungLabelChanged(object sender, EventArgs e)
        {
            var rungController = sender as RungController;
            // A label change runs a program-wide validation of type LabelOrSubroutine, unless a
            // validation is already in progress.
            if (rungController != null && !_programValidationService.IsInValidationProcess)
            {
                _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine);
            }
        }

        private void OnRungControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RungController rungController = sender as RungController;
            if (rungController != null && e.PropertyName == "IsFirstRungOfPou")
            {
                // Only a rung becoming the first of its unit triggers this validation; losing that
                // position does not.
                if (rungController.IsFirstRungOfPou)
                {
                    _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine);
                }
            }
        }

        private void OnOnlineModificationRequested(object sender, Controllers.ModuleProgramWorkspace.Events.OnlineModificationEventArgs e)
        {
            var rungController = sender as RungController;
            if (rungController != null)
            {
                // The connection controller performs or refuses the online modification; a false
                // result cancels the rung's request.
                e.Cancel = !_programController.AttachedView.ConnectionControllerInstance.DoOnlineModification(e, rungController, false);
            }
        }

        private void OnRungEntitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Reset, the rung handlers and each rung's own subscriptions are removed before
            // clearing, because the Reset raised by Clear carries no items for
            // OnCollectionChangedRungControllers to detach.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (RungController controller in _rungControllers)
                {
                    UnregisterToRungHandlers(controller);
                    controller.UnsubscribeEvent();
                }
                _rungControllers.Clear();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // A Move on the entities is mirrored by index, which relies on both collections
                // being in the same order.
                _rungControllers.Move(e.OldStartingIndex, e.NewStartingIndex);
            }
            else
            {
                if (e.OldItems != null)
                {
                    RungController controller;
                    foreach (object item in e.OldItems)
                    {
                        RungEntity oldRungEntity = item as RungEntity;
                        // Controllers are matched by entity Id, and an entity without a controller
                        // is ignored. Only the rung's own subscriptions are dropped here; the
                        // Remove notification detaches this controller's handlers.
                        if (oldRungEntity != null && _rungControllers.Any(r => r.Entity.Id == oldRungEntity.Id))
                        {
                            controller = _rungControllers.First(r => r.Entity.Id == oldRungEntity.Id);
                            controller.UnsubscribeEvent();
                            _rungControllers.Remove(controller);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (object item in e.NewItems)
                    {
                        RungEntity rungEntity = item as RungEntity;
                        if (rungEntity != null)
                        {
                            // The new controller is placed at the entity's current position and,
                            // since validate defaults to true, the rung is validated. A Replace
                            // event passes through both branches.
                            _rungControllers.Insert(_pou.RungEntities.IndexOf(rungEntity), CreateRungController(rungEntity, this));
                        }
                    }
                }
            }

            // After every change, indexes are renumbered from list positions and the unit status
            // is recomputed.
            UpdateRungIndexes();
            UpdateStatus();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other half of the two-way ColumnCount sync: a change on this controller is written
            // to the pou.
            if (e.PropertyName.Equals("ColumnCount"))
            {
                Pou.ColumnCount = _columnCount;
            }
            else if (e.PropertyName == "IsNotProtected")
            {
                RaisePropertyChanged("CanEditPouName");
            }
        }

        private void IlLadderRepresentationOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IlLadderPou pou = sender as IlLadderPou;
            if (pou != null && e.PropertyName.Equals("ColumnCount"))
            {
                ColumnCount = pou.ColumnCount;
            }
        }

        private void OnLadderSettingsChanged(object sender, ShortcutSetEventArgs e)
        {
            // A new shortcut set leaves branch mode and refreshes the bound shortcut set and
            // tooltips.
            IsBranchMode = false;
            RaisePropertyChanged("ShortcutSet");
            RaisePropertyChanged("UpdateTooltipRequired");
        }

        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("AreMonitoredValuesInHexadecimal"))
            {
                RaisePropertyChanged("IsHexadecimal");
            }
        }

        private void PouViewModelOnSubroutineNumberChanged(object sender, EventArgs args)
        {
            // A changed subroutine number triggers validation of units and rungs across the
            // program.
            _programValidationService.ValidationProgram(ValidationTypes.PouAndRung);
        }
        #endregion

        internal virtual RungController CreateRungController(RungEntity rungEntity, IlLadderController pouController, bool validate = true)
        {
            RungController rungController = new RungController(rungEntity, validate, pouController);
            // With validate set, a ladder rung gets one debug message per element before rung
            // validation, and an IL rung gets IL validation. Without it, as during initial load,
            // nothing is checked.
            if (validate)
            {
                if (rungController.IsLadderSelected)
                {
                    foreach (var viewModel in rungController.LadderElements)
                    {
                        _debugMessageService.AddLadderMessage(rungController, viewModel);
                    }
                    _programValidationService.ValidateLadderRung(rungController);
                }
                else
                {
                    _programValidationService.ValidateIlProgram(rungController);
                }
            }
            return rungController;
        }

        private void UnregisterToRungHandlers(RungController rungController)
        {
            // Mirror of the subscription list in OnCollectionChangedRungControllers; a handler
            // added there must also be removed here.
            if (rungController != null)
            {
                rungController.ElementConfigurationChanged -= OnLadderElementConfigurationChanged;
                rungController.ElementAdded -= OnLadderElementAdded;
                rungController.ElementRemoved -= OnLadderElementRemoved;
                rungController.LanguageSelectionChanged -= OnLanguageSelectionChanged;
                rungController.ApplyMappingChangesRequested -= OnApplyMappingChangesRequested;
                rungController.ElementDescriptorChanging -= OnDescriptorChanging;
                rungController.ElementInstructionChanging -= OnInstructionChanging;
                rungController.InstructionsChanged -= OnIlProgramChanged;
                rungController.OnlineModificationRequested -= OnOnlineModificationRequested;
                rungController.LabelChanged -= OnRungLabelChanged;
                rungController.PropertyChanged -= OnRungControllerPropertyChanged;
                rungController.IncreaseColumnCountRequested -= OnRungIncreaseColumnCountRequested;
            }
        }

        public RungController GetRungController(RungEntity rung)
        {
            return GetRungController(rung.Id);
        }

        public RungController GetRungController(Guid rungId)
        {
            // Single throws when no controller, or more than one, has the Id, so callers must pass
            // a rung that already has a controller in this unit.
            return _rungControllers.Single(c => c.Entity.Id == rungId);
        }

        public int GetNextRungIndex()
        {
            int rungIndex = 0;

            // Returns the smallest index no rung view model uses. For example, indexes 0, 1 and 3
            // give 2, and a contiguous 0 to 4 gives 5.
            while (_rungControllers.Any(r => r.RungViewModel.RungIndex == rungIndex))
            {
                ++rungIndex;
            }
            return rungIndex;
        }

        public void UpdateRungIndexes()
        {
            // IL function units leave rung indexes untouched; all other kinds number rungs by list
            // position, starting at 0.
            if (_pouType != PouType.IlFunction)
            {
                for (var i = 0; i < Rungs.Count; i++)
                {
                    _rungControllers[i].RungViewModel.RungIndex = i;
                }
            }
        }

        public virtual void UpdateStatus()
        {
            bool isRungWarningFound = false;
            bool isRungErrorFound = false;
            foreach (RungController rung in _rungControllers)
            {
                // Any error or failure ends the scan and makes the unit Error. Warnings and
                // deprecations only mark a warning, which an error found later still overrides.
                if (rung.RungStatus == MessageLevel.Failure || rung.RungStatus == MessageLevel.Error)
                {
                    isRungErrorFound = true;
                    break;
                }
                if (rung.RungStatus == MessageLevel.Warning || rung.RungStatus == MessageLevel.Deprecated)
                {
                    isRungWarningFound = true;
                }
            }
            if (isRungErrorFound)
            {
                PouStatus = MessageLevel.Error;
            }
            else if (isRungWarningFound)
            {
                PouStatus = MessageLevel.Warning;
            }
            else
            {
                // With no problems the unit is Success, except that a unit without rungs is Error.
                PouStatus = Rungs.Any() ? MessageLevel.Success : MessageLevel.Error;
            }
        }

        public void UpdateColumnCount()
        {
            // Aligns the grid with the stored user column setting. An empty unit, or content
            // needing exactly that width, simply adopts it. A smaller setting calls SombColumns on
            // ladder rungs, and a larger setting extends them.
            int nbColumns = UserDataHelper.RetrieveLadderColumnCount();

            int nbColumnsMin = MinColumnNeeded; // Minimum display width
            if (nbColumnsMin == 0 || nbColumnsMin == nbColumns)
            {
                ColumnCount = nbColumns;
            }
                // Case we need more columns than normal
            else if (nbColumns < nbColumnsMin)
            {
                //we manage the somb check
                int columnMin = FindMinimumColumnAfterPotentialSomb();
                // The result never drops below the stored setting, nor below what
                // FindMinimumColumnAfterPotentialSomb allows. Example: setting 10, content needing
                // 14, rungs allowing 12 → columnMin 12, so SombColumns(2, 14) runs on each ladder
                // rung and ColumnCount becomes 12.
                if (columnMin < nbColumns)
                {
                    columnMin = nbColumns;
                }
                if (nbColumnsMin - columnMin != 0)
                {
                    //number of columns to delete in the somb
                    int nbColumnsToDelete = nbColumnsMin - columnMin;
                    int firstColumnToDelete = nbColumnsMin;

                    foreach (RungController rung in Rungs)
                    {
                        if (rung.IsLadderSelected)
                        {
                            rung.RungViewModel.SombColumns(nbColumnsToDelete, firstColumnToDelete);
                        }
                    }
                }
                ColumnCount = columnMin;
            }
            else if (nbColumns > nbColumnsMin)
            {
                // Extend the rungs
                foreach (RungController rung in Rungs)
                {
                    if (rung.IsLadderSelected)
                    {
                        // Only ladder rungs are extended to the stored setting; IL rungs are left
                        // as they are.
                        rung.RungViewModel.ExtendColumnCount(nbColumns);
                    }
                }
                ColumnCount = nbColumns;
            }
        }

        // Find the limit to do the somb
        private int FindMinimumColumnAfterPotentialSomb()
        {
            // For each ladder rung, the columns it reports as available for Somb are subtracted
            // from MinColumnNeeded, and the largest result is kept, so the rung with the least
            // room decides. Example: MinColumnNeeded 14 with rungs offering 2 and 5 gives max(12,
            // 9) = 12. With no ladder rungs the result is 0.
            int minimumColumnExpected = MinColumnNeeded;
            int minimumColumnPossible = 0;
            foreach (RungController rung in _rungControllers)
            {
                if (rung.IsLadderSelected)
                {
                    if ((minimumColumnExpected - rung.RungViewModel.AvailableColumnsForSomb(minimumColumnExpected)) > minimumColumnPossible)
                    {
                        minimumColumnPossible = minimumColumnExpected - rung.RungViewModel.AvailableColumnsForSomb(minimumColumnExpected);
                    }
                }
            }
            return minimumColumnPossible;
        }

        public void SelectNextRung(int currentIndex)
        {
            // Neighbours are found by entity RungIndex, not list position; at either end no rung
            // matches and the selection stays.
            var newRung = Rungs.FirstOrDefault(r => r.Entity.RungIndex == currentIndex + 1);
            if (newRung != null)
            {
                SelectRung(newRung);
            }
        }

        public void SelectPreviousRung(int currentIndex)
        {
            var newRung = Rungs.FirstOrDefault(r => r.Entity.RungIndex == currentIndex - 1);

            if (newRung != null)
            {
                SelectRung(newRung);
            }
        }

        /// <summary>
        ///     Sets the selected rung
        /// </summary>
        /// <param name="newRung">the new selected rung</param>
        /// <param name="newProject">true if associated with the loading of a new project</param>
        public void SelectRung(RungController newRung, bool newProject = false, bool multiselect = false)
        {
            // SelectedRungChanging is raised before anything on the old rung is reset.
            RaisePropertyChanged("SelectedRungChanging");
            RungController rungBackup = null;

            RungController oldRung = SelectedRung;

            // The rung being left is deselected and cleaned up first. Ladder selections are
            // cleared on all rungs, and an IL rung loses its empty lines and instruction
            // selection.
            if (oldRung != null)
            {
                oldRung.IsRungSelected = false;
                oldRung.ResetTemporaryItems();
                if (oldRung.IsLadderSelected)
                {
                    UnselectAllLadderItems();
                }

                // ReSharper disable once ConvertIfStatementToIfElseStatement
                // ReSharper disable once UseDeconstructionOnParameter
                if (!oldRung.IsLadderSelected)
                {
                    oldRung.RemoveEmptyLines();
                    oldRung.UnSelectAllInstructionsLines();
                }
                else if (ApplicationContext.IsConnected && !newProject)
                {
                    // For a ladder rung while connected, outside project load, pending online
                    // changes are checked here. When the cancelled flag is already set, it is only
                    // cleared.
                    if (_rungControllerselectionCancelled)
                    {
                        _rungControllerselectionCancelled = false;
                    }
                    else
                    {
                        bool sendForbiden = false;

                        // Sendable changes are sent after the rung's view confirms, or without
                        // asking when this controller has no view. Both sendable and invalid
                        // changes veto leaving: the old rung is kept as a backup and reselected at
                        // the end.
                        if (SendLadderChangesCanExecute(oldRung))
                        {
                            sendForbiden = true;
                            if (AttachedView == null || oldRung.AttachedView != null && oldRung.AttachedView.ConfirmSendOnlineChanges())
                            {
                                SendLadderChangesExecute(oldRung, newRung);
                            }
                        }
                        else if (oldRung.RungViewModel.HasInvalidChanges)
                        {
                            sendForbiden = true;
                            if (oldRung.AttachedView != null)
                            {
                                oldRung.AttachedView.DisplayInvalidOnlineModification();
                            }
                        }

                        if (sendForbiden)
                        {
                            rungBackup = oldRung;
                            _rungControllerselectionCancelled = true;
                        }
                    }
                }
            }
            // Without multiselect the selection is replaced. With it, the rung is appended unless
            // already present, and becomes current only if it was newly added.
            if (!multiselect)
            {
                _selectedRungs.Clear();
            }
            if (newRung != null && !_selectedRungs.Contains(newRung))
            {
                _selectedRungs.Add(newRung);
            }

            // From here on, oldRung holds the newly selected rung.
            oldRung = newRung;

            RaisePropertyChanged("SelectedRung");
            RaisePropertyChanged("SelectedRungs");
            RaisePropertyChanged("DisplayGrafcet");
            if (oldRung != null)
            {
                oldRung.IsRungSelected = true;

                // An IL line already in text or comment edit is reselected, so editing continues
                // on the new current rung.
                InstructionLineViewModel selectedIlLine = oldRung.InstructionLines.FirstOrDefault(il => il.IsEditing || il.IsEditingComment);

                if (selectedIlLine != null)
                {
                    oldRung.SelectIlLine(selectedIlLine.SerialNumber, true);
                }
            }

            // A vetoed switch restores the old rung last, after the notifications for the new one
            // have been raised.
            if (rungBackup != null)
            {
                RestoreRung(rungBackup);
            }
        }

        public void SendLadderChangesExecute(RungController rung, RungController rungToSelect = null, Action onCompletedAction = null)
        {
           // Online change operations all go through the connection controller of the workspace
           // view.
           _programController.AttachedView.ConnectionControllerInstance.SendLadderChangesExecute(rung, rungToSelect, onCompletedAction);
        }

        public bool SendLadderChangesCanExecute(RungController rung)
        {
            return _programController.AttachedView.ConnectionControllerInstance.SendLadderChangesCanExecute(rung);
        }

        public void UndoLadderChangesExecute()
        {
            // Undo of online changes always targets the current rung.
            _programController.AttachedView.ConnectionControllerInstance.UndoLadderChangesExecute(SelectedRung);
        }

        public bool UndoLadderChangesCanExecute()
        {
            return _programController.AttachedView.ConnectionControllerInstance.UndoLadderChangesCanExecute(SelectedRung);
        }

        private RungEntity CreateAndInsertNewRung(int index, RungEntity rungEntity = null, bool multiActions = false)
        {
            // The deactivation covers only building the default entity. The insertion below
            // happens after it is lifted.
            _dirtyService.StackDeactivation(false);

            if (rungEntity == null)
            {
                int rungIndex = GetNextRungIndex();
                // A default rung has an empty name, starts in ladder mode and takes the first free
                // rung index.
                rungEntity = new RungEntity { Name = string.Empty, RungIndex = rungIndex, IsLadderSelected = true };
            }

            _dirtyService.UnStackDeactivation(false);
            // Inserting into the entity collection is what creates the RungController, through
            // OnRungEntitiesCollectionChanged on a non-static controller.
            _pou.RungEntities.Insert(index, rungEntity);

            // Batch callers pass multiActions and run a single validation once they are done.
            if (!multiActions)
            {
                _programValidationService.ValidationProgram(ValidationTypes.PouAndRung);
            }
            return rungEntity;
        }

        /// <summary>
        ///     Adds the choosen rung to the selected pou
        /// </summary>
        /// <param name="rungEntity"></param>
        /// <param name="index"></param>
        /// <param name="multiActions"></param>
        public RungEntity AddNewRung(RungEntity rungEntity, int index, bool multiActions = false)
        {
            int missingColumns = 0;
            if (rungEntity != null)
            {
                // The needed width is the furthest right edge of any ladder element, column plus
                // element width. A rung without ladder elements needs exactly the current count.
                // For example, an element at column 9 with width 3 needs 12, which is 1 missing
                // with 11 columns.
                int neededColumn = rungEntity.LadderElements.Any() ? rungEntity.LadderElements.Max(ld => ld.Column + ProgramElementTypeHelper.GetWidth(ld.ElementType)) : ColumnCount;
                missingColumns = neededColumn - ColumnCount;
                if (missingColumns > 0)
                {
                    // Growing an existing grid needs confirmation and is refused when connected
                    // and running; a refusal abandons the add and returns null.
                    if (Rungs.Any())
                    {
                        if (!IncreaseColumnsCount(missingColumns))
                        {
                            return null;
                        }
                    }
                    // Case when adding the first rung from a blank project.
                    else
                    {
                        // The first rung of an empty unit sets the width directly, without
                        // confirmation.
                        ColumnCount = neededColumn;
                    }
                }
            }

            var rung = CreateAndInsertNewRung(index, rungEntity, multiActions);

            // A narrower rung is widened to the unit width. For example, a rung needing 9 columns
            // with 11 in the unit gets 2 extra columns on its new controller.
            if (missingColumns < 0)
            {
                var rungController = _rungControllers.FirstOrDefault(r => r.Entity.Id == rung.Id);
                if (rungController != null)
                {
                    rungController.AddExtraColumn(Math.Abs(missingColumns));
                }
            }
            // Every rung refreshes its position, because the rungs after the insertion point have
            // shifted.
            foreach (RungController rungController in _rungControllers)
            {
                rungController.UpdatePositionInPou();
            }

            // Requires a non-static controller: only the entity change handler creates the
            // controller this lookup expects.
            RungController newRungController = GetRungController(rung);

            if (!multiActions)
            {
                SelectedRung = newRungController;
            }

            // Appending at the end is reported to the program tree as an add, anything else as an
            // insert, with the controller's list index as position.
            if (index == _rungControllers.Count - 1)
            {
                ProgramTreeControllerChanges.AddRung(_pou.Id, newRungController.Entity, _rungControllers.IndexOf(newRungController));
            }
            else
            {
                ProgramTreeControllerChanges.InsertRung(_pou.Id, newRungController.Entity, _rungControllers.IndexOf(newRungController));
            }

            // Returns the argument, not the inserted entity; for a default rung the argument was
            // null.
            return rungEntity;
        }

        public void AddNewRungCommandExecute()
        {
            // Appends a default rung after the last one.
            AddNewRung(null, _rungControllers.Count);
        }

        public virtual bool AddNewRungCommandCanExecute()
        {
            // Blocked by the password lock, by more than one selected unit and by pending online
            // undo. While connected and synchronized, the online add rules must also allow it.
            return
                !CurrentProject.IsPasswordLocked
                && _programController.SelectedPouControllers.Count <= 1
                && !UndoLadderChangesCanExecute()
                && ApplicationContext.CanEditProgram
                && (!ApplicationContext.ConnectedAndSync
                || (ApplicationContext.ConnectedAndSync && AddRungOnlineCanExecute()));
        }

        public void InsertRungCommandExecute()
        {
            // The current rung's RungIndex is used as the list position, so the new rung takes
            // that slot and the current rung moves down one.
            AddNewRung(null, SelectedRung.Entity.RungIndex);
        }

        public RungEntity InsertBelowOrAddRungCommandExecute(RungEntity rung, int index = -1, bool multiActions = false)
        {
            // A negative index means the first free rung index, which equals the rung count when
            // indexes are contiguous. The chosen index is also written into the entity before it
            // is added.
            int newIndex = (index < 0) ? GetNextRungIndex() : index;
            rung.RungIndex = newIndex;
            return AddNewRung(rung, newIndex, multiActions);
        }

        public virtual bool InsertRungCommandCanExecute()
        {
            return CurrentProject != null
                   && SelectedRung != null
                   && !CurrentProject.IsPasswordLocked
                   && !UndoLadderChangesCanExecute()
                   && ApplicationContext.CanEditProgram
                   && (!ApplicationContext.ConnectedAndSync
                   || (ApplicationContext.ConnectedAndSync && AddRungOnlineCanExecute()));
        }

        public virtual bool InsertBelowOrAddRungCommandCanExecute(RungEntity rung)
        {
            return CurrentProject != null
                   && rung != null
                   && !CurrentProject.IsPasswordLocked
                   && !UndoLadderChangesCanExecute()
                   && ApplicationContext.CanEditProgram
                   && (!ApplicationContext.ConnectedAndSync
                   || (ApplicationContext.ConnectedAndSync && AddRungOnlineCanExecute()));
        }

        private bool AddRungOnlineCanExecute()
        {
            // Online add needs management level A or higher, a unit that is neither free nor an IL
            // function and, for an event unit, a program that is not running.
            if (CurrentProject.ManagementLevel >= ManagementLevel.LevelA
                && !(Pou is FreePou)
                && _pouType != PouType.IlFunction)
            {
                if (!(Pou is EventPou) || !ApplicationContext.IsRunning)
                {
                    return !UndoLadderChangesCanExecute();
                }
            }
            return false;
        }

        public void CopySelectedRungsCommandExecute()
        {
            CopyRungsCommandExecute(SelectedRungs);
        }

        public virtual bool CopySelectedRungsCommandCanExecute()
        {
            return CopyRungsCommandCanExecute(SelectedRungs);
        }

        public void CopyRungsCommandExecute(ObservableCollection<RungController> rungControllers)
        {
            var rungs = rungControllers.Select(rung => rung.Entity).ToList();
            CopyRungs(rungs);
        }

        public static void CopyRungs(List<RungEntity> rungs)
        {
            // Null or empty input leaves the clipboard untouched.
            if (rungs == null || !rungs.Any())
            {
                return;
            }

            // One rung is stored as a RungEntity and several as a list sorted by RungIndex.
            // GetHighestPasteType and PasteRungs tell the two apart by the stored type.
            if (rungs.Count == 1)
            {
                ClipboardHelper<RungEntity>.SetXmlDataToClipboard(rungs.First());
            }
            else
            {
                ClipboardHelper<List<RungEntity>>.SetXmlDataToClipboard(rungs.OrderBy(r => r.RungIndex).ToList());
            }
            
        }

        public virtual bool CopyRungsCommandCanExecute(ObservableCollection<RungController> rungControllers)
        {
            // Only the collection's presence is checked, so an empty selection passes; CopyRungs
            // then does nothing.
            return rungControllers != null && !CurrentProject.IsPasswordLocked && !ApplicationContext.IsConnected;
        }

        public void PasteRungsCommandExecute(int index = -1)
        {
            PasteRungs(index);
        }

        public void PasteRungs(int index = -1)
        {
            // Tree updates are batched and operations locked for the whole paste; both are
            // released at the end.
            ProgramTreeControllerChanges.BeginPasteRungs();
            AsyncHelper.LockOperation();
            // A list on the clipboard is tried first; otherwise a single rung is read.
            var rungs = ClipboardHelper<List<RungEntity>>.GetXmlDataFromClipboard();
            if (rungs != null && rungs.Any())
            {
                // With an explicit index each rung is inserted at the same position, so the list
                // is reversed to keep its order. For example, A, B, C pasted at 4: C, then B, then
                // A go to 4, leaving A, B, C.
                if (index >= 0)
                {
                    rungs.Reverse();
                }
                // Ends as the last pasted clone. If that paste failed it is null and no rung is
                // selected.
                RungEntity pastedRung = new RungEntity();
                foreach (RungEntity rung in rungs)
                {
                    pastedRung = PasteRung(rung, index);
                }
                // Validation runs once for the whole batch, since each rung was inserted with
                // multiActions set.
                _programValidationService.ValidationProgram(ValidationTypes.PouAndRung);
                if (pastedRung != null)
                {
                    SelectedRung = GetRungController(pastedRung.Id);
                }
            }
            else
            {
                RungEntity unqueRung = ClipboardHelper<RungEntity>.GetXmlDataFromClipboard();
                if (unqueRung != null)
                {
                    var rungClone = PasteRung(unqueRung, index);
                    _programValidationService.ValidationProgram(ValidationTypes.PouAndRung);
                    if (rungClone != null)
                    {
                        SelectedRung = GetRungController(rungClone.Id);
                    }   
                }
            }
            AsyncHelper.UnlockOperation(false);
            ProgramTreeControllerChanges.EndPasteRungs();
        }

        public virtual bool PasteRungsCommandCanExecute()
        {
            // Rung paste works offline only and needs exactly one selected unit.
            if (CurrentProject.IsPasswordLocked
                || ApplicationContext.IsConnected
                || _programController.SelectedPouController == null
                || _programController.SelectedPouControllers.Count > 1)
            {
                return false;
            }

            RungEntity rung = ClipboardHelper<RungEntity>.GetXmlDataFromClipboard();
            if (rung != null)
            {
                // A single rung is refused if any IL line is exactly ENDT or it holds a Paste
                // element. A list on the clipboard is accepted without inspecting its rungs.
                return rung.InstructionLines.All(il => !il.InstructionLine.Equals("ENDT")) && rung.LadderElements.All(l => !(l.ElementType == ProgramElementTypes.Paste));
            }

            return ClipboardHelper<object>.GetClipboardType() == typeof(List<RungEntity>);
        }

        public void DeleteRung(RungController rung, bool needValidation = true)
        {
            if (_pou != null)
            {
                // The offline deletion is built first. Online, it is handed with an undo-stack
                // clear as completion actions to the online delete.
                Action deleteRungOffline = DeleteRungOffline(rung, needValidation);
                var onCompletedActions = new List<Action>{deleteRungOffline, () => ServiceLocator.Current.GetInstance<IUndoManager>().ClearStack()};

                // Online deletion applies only while connected and synchronized, to a rung that
                // passes the delete checks and has compiled instructions. The user can cancel it.
                if (ApplicationContext.ConnectedAndSync && DeleteRungCommandCanExecute(rung) && rung.Entity.CompiledInstructionList.Any())
                {
                    JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses requestAnswer = rung.AttachedView.AskDeleteRungOnline(CommonLocalizationResources.DeleteRungOnlineConfirmationTitle,
                            string.Format(CommonLocalizationResources.DeleteRungOnlineConfirmationMessage, rung.RungViewModel.DisplayedName));
                    if (requestAnswer == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses.Cancel)
                    {
                        return;
                    }
                    DeleteRungOnline(rung, onCompletedActions);
                }
                else
                {
                    // Otherwise the same deletion runs immediately.
                    deleteRungOffline();
                }
            }
        }

        private Action DeleteRungOffline(RungController rung, bool needValidation)
        {
            return () =>
                {
                    // Order matters: messages and the tree entry go first, usage is released while
                    // the rung's elements still exist, then the entity is removed.
                    _debugMessageService.ClearRungMessages(rung);
                    ProgramTreeControllerChanges.RemoveRung(_pou.Id, rung.Entity, _pou.RungEntities.IndexOf(rung.Entity));
                    rung.Label = string.Empty;
                    // The binary instruction cache stays enabled for the whole usage release and
                    // is switched off before the entity is removed.
                    DescriptorUsageHelper.UseDescriptorCacheForBinaryInstruction(true);
                    if (rung.IsLadderSelected)
                    {
                        foreach (LadderElementViewModel element in rung.LadderElements)
                        {
                            if (element.IsJumpOrCall)
                            {
                                var jumpOrCallViewModel = element as LadderJumpOrCallViewModel;
                                if (jumpOrCallViewModel != null && jumpOrCallViewModel.CalledSubRoutine != null)
                                {
                                    Entities.Program.NewProgramModel.Pou.Subroutine subroutine = jumpOrCallViewModel.CalledSubRoutine.Pou as Entities.Program.NewProgramModel.Pou.Subroutine;
                                    if (subroutine != null)
                                    {
                                        subroutine.RemoveCall(rung.Entity);
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(element.Entity.Descriptor))
                            {
                                DescriptorUsageHelper.UpdateDescriptorUsage(rung, element.Entity.Descriptor, true, false, true);
                            }
                            else if (element.IsOperator)
                            {
                                var operatorViewModel = element as LadderOperatorViewModel;
                                if (operatorViewModel != null)
                                {
                                    DescriptorUsageHelper.UpdateBinaryInstructionUsage(rung, operatorViewModel.OperationInstruction, true, false);
                                }
                            }
                            else if (element.IsComparator)
                            {
                                var comparatorViewModel = element as LadderComparatorViewModel;
                                if (comparatorViewModel != null)
                                {
                                    DescriptorUsageHelper.UpdateBinaryInstructionUsage(rung, comparatorViewModel.ComparisonInstruction, true, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // An IL rung releases usage line by line from its stored instruction
                        // lines.
                        foreach (InstructionLineEntity instruction in rung.Entity.InstructionLines)
                        {
                            DescriptorUsageHelper.UpdateInstructionUsage(rung, instruction.InstructionLine, true, true);
                        }
                    }

                    DescriptorUsageHelper.UseDescriptorCacheForBinaryInstruction(false);
                    // The rung before the deleted one, clamped to 0, becomes current, and its
                    // index is used as a list position after the removal. For example, deleting
                    // index 3 selects position 2, and deleting index 0 selects the new first rung.
                    var rungIndexToSelect = Math.Max(0, rung.Entity.RungIndex - 1);
                    _pou.RungEntities.Remove(rung.Entity);

                    // DO this after removing the rung to avoid looking at the rung (and possibly access some graphics) for the descriptor evaluation
                    SelectedRung = _rungControllers.Any() ? _rungControllers[rungIndexToSelect] : null;

                    // Batch deletes pass false here and validate once afterwards.
                    if (needValidation)
                    {
                        _programValidationService.ValidationProgram(ValidationTypes.All);
                    }
                    foreach (RungController rungController in _rungControllers)
                    {
                        rungController.UpdatePositionInPou();
                    }

                    // The deleted rung's controller is disposed last, after another rung has
                    // become current.
                    rung.Dispose();
                };
        }

        private void DeleteRungOnline(RungController rung, IEnumerable<Action> onCompletedActions)
        {
            _programController.AttachedView.ConnectionControllerInstance.DeleteRungOnlineExecute(rung, onCompletedActions);
        }

        public void DeleteRung(RungEntity rungEntity, bool needValidation = true)
        {
            RungController rung = GetRungController(rungEntity);
            DeleteRung(rung, needValidation);
        }

        public void DeleteRungCommandExecute(RungController rung, bool needValidation)
        {
            DeleteRung(rung, needValidation);
        }

        public virtual bool DeleteRungCommandCanExecute(RungController rung)
        {
            // Besides the rung belonging to this unit, the current rung must have no floating
            // elements. While connected and synchronized, the online delete rules apply too.
            return !CurrentProject.IsPasswordLocked
                   && rung != null
                   && _rungControllers.Any(r => r.Entity.Id == rung.Entity.Id)
                   && _programController.SelectedPouController != null
                   && !SelectedRung.LadderElements.Any(e => e.IsFloating)
                   && ApplicationContext.CanEditProgram
                   && (!ApplicationContext.ConnectedAndSync || DeleteRungOnlineCanExecute(rung));
        }

        private bool DeleteRungOnlineCanExecute(RungController rungController)
        {
            // A subroutine qualifies unless the rung right after the one being deleted has index 1
            // and a label, that is, unless deleting rung 0 would move a labelled rung to the top.
            bool dynamicallyExceptedPou = (_pouType == PouType.SubRoutine
                                        || _pouType == PouType.IlLadder && Pou is Subroutine)
                                        && !Rungs.Any(r => r.Entity.RungIndex == rungController.Entity.RungIndex + 1
                                                        && r.Entity.RungIndex == 1
                                                        && !string.IsNullOrEmpty(r.Label));
            // A plain IlLadder unit that is not a subroutine qualifies when it has more than one
            // rung. Either way, level A or higher, an editable unlabelled rung and ladder mode are
            // required.
            bool lastPou = _pouType == PouType.IlLadder && Rungs.Count > 1 && !(Pou is Subroutine);
            if (CurrentProject.ManagementLevel >= ManagementLevel.LevelA
                && (dynamicallyExceptedPou || lastPou)
                && rungController.CanEditRung && string.IsNullOrEmpty(rungController.Label))
            {
                return rungController.IsLadderSelected;
            }
            return false;
        }

        public void DeleteSelectedRungCommandExecute()
        {
            SECursor.OverrideCursor = Cursors.Wait;
            // A copy is iterated because each deletion changes the selection; rungs are taken from
            // the end of the selection backwards.
            var selectedRungsCopy = new ObservableCollection<RungController>(_selectedRungs);
            ProgramTreeControllerChanges.BeginRemoveRungs();
            // Validation is switched off during the loop and run once afterwards, and tree updates
            // are batched around it.
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
            for (int i = selectedRungsCopy.Count - 1; i >= 0; i--)
            {
                var rung = selectedRungsCopy[i];
                DeleteRungCommandExecute(rung, false);
            }
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = false;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
            ProgramTreeControllerChanges.EndRemoveRungs();
            SECursor.OverrideCursor = null;
        }

        public virtual bool DeleteSelectedRungCommandCanExecute()
        {
            // Every selected rung must be deletable, none may have a line in IL edition or
            // selected instructions. While connected and synchronized only a single rung may go,
            // and only if online delete allows it.
            return _selectedRungs.Any() && _selectedRungs.All(DeleteRungCommandCanExecute) &&
                   !_selectedRungs.Any(r => r.AnyIlLineInEdition()) &&
                   !_selectedRungs.Any(r => r.SelectedInstructions.Any()) &&
                   ApplicationContext.CanEditProgram &&
                   (!ApplicationContext.ConnectedAndSync || _selectedRungs.Count == 1 && DeleteRungOnlineCanExecute(SelectedRung));
        }

        #region Rung selection

        public void UnselectAllIlItems()
        {
            foreach (RungController controller in _rungControllers)
            {
                controller.UnSelectAllInstructionsLines();
            }
        }

        public void UnselectAllLadderItems()
        {
            foreach (RungController controller in _rungControllers)
            {
                // Each rung records its selected item before its elements are deselected. A copy
                // of the list is iterated because deselecting changes SelectedElements.
                controller.RememberSelectedItem();
                foreach (var ladderElementViewModel in controller.SelectedElements.ToList())
                {
                    ladderElementViewModel.IsSelected = false;
                }
            }
        }
        public void UnselectAllButOneLadderItems()
        {
            foreach (RungController controller in _rungControllers)
            {
                controller.RememberSelectedItem();
                var list = controller.SelectedElements.ToList();
                // Keeps only the last element of each rung's selection.
                var lastElement = list.LastOrDefault();
                // Unselect all but the last (should be the one that was just clicked)
                foreach (var ladderElementViewModel in list)
                {
                    if (ladderElementViewModel != lastElement)
                    {
                        ladderElementViewModel.IsSelected = false;
                    }
                }
            }
        }

        public void RestoreRung(RungController rung)
        {
            // Prevent loop because when we set the old selected Rungs, the SelectedRungChanged is Rised and therefore we call again SendLadder
            _rungControllerselectionCancelled = false;
            if (rung != null)
            {
                // Makes this unit the workspace's selected unit again before its rung is
                // reselected.
                _programController.SelectedPouController = this;
            }
            SelectedRung = rung;
        }

        #endregion

        public virtual void MoveRungsUp(List<RungEntity> rungs)
        {
            MoveRungs(rungs, -1);
        }

        public virtual void MoveRungsDown(List<RungEntity> rungs)
        {
            MoveRungs(rungs, 1);
        }

        private void MoveRungs(List<RungEntity> rungs, int deltaIndex)
        {
            // The selection is dropped first and rebuilt below as a multi-selection of the moved
            // rungs.
            SelectedRung = null;
            //Have to update models first, will display old rung label otherwise
            ProgramTreeControllerChanges.MoveRungs(_pou.Id, rungs, deltaIndex);

            var rungsToMove = new List<RungEntity>();

            // Moving down processes the highest index first and moving up the lowest first, so a
            // rung never swaps with a block member not yet moved. For example, moving rungs 2 and
            // 3 down swaps 3 with 4, then 2 with 3.
            rungsToMove.AddRange(deltaIndex > 0 ? rungs.OrderByDescending(r => r.RungIndex) : rungs.OrderBy(r => r.RungIndex));

            foreach (RungEntity rung in rungsToMove.Where(r => r != null))
            {
                RungController rungController = GetRungController(rung);
                int oldIndex = rungController.Entity.RungIndex;
                // Each step swaps RungIndex with the rung at the target and moves the entity in
                // the list, relying on RungIndex equal to list position.
                int newIndex = oldIndex + deltaIndex;
                RungEntity rungAtTargetIndex = _pou.RungEntities.FirstOrDefault(r => r.RungIndex == newIndex);
                rung.RungIndex = newIndex;

                if (rungAtTargetIndex != null)
                {
                    rungAtTargetIndex.RungIndex = oldIndex;
                }

                _pou.RungEntities.Move(oldIndex, newIndex);
            }

            foreach (RungEntity rung in rungs)
            {
                SelectRung(_rungControllers.FirstOrDefault(r => r.Entity.Id.Equals(rung.Id)), false, true);
            }

            foreach (RungController rungController in _rungControllers)
            {
                rungController.UpdatePositionInPou();
            }

            // Labels, units and rungs are revalidated once for the whole move.
            _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);
        }

        public void SendLadderChangesExecute()
        {
            SendLadderChangesExecute(SelectedRung);
        }

        public bool SendLadderChangesCanExecute()
        {
            return SendLadderChangesCanExecute(SelectedRung);
        }

        #region Commands

        #region Edit ladder element

        #region InsertLadderLine

        public bool InsertLadderLineCommandCanExecute()
        {
            // Row insertion needs an offline, editable ladder rung with exactly one selected
            // element and some content, and a rung height below 255 cells.
            return CurrentProject != null &&
                   !ApplicationContext.IsConnected &&
                   SelectedRung != null && SelectedRung.IsLadderSelected &&
                   SelectedRung.CanEditRung &&
                   SelectedRung.SelectedElements.Count() == 1 &&
                   SelectedRung.LadderElements.Any(e => !e.IsEmpty)
                   && SelectedRung.RungHeight < 255d * LadderSettings.CellHeight;
        }

        public void InsertLadderLineCommandExecute()
        {
            if (!InsertLadderLineCommandCanExecute())
            {
                // Execute methods in this region throw when their CanExecute check is false.
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "InsertLadderLineCommandExecute",
                                                                  "InsertLadderLineCommandCanExecute"));
            }
            // The row comes from the first selected element, else the view's current cell, else 0.
            SelectedRung.AddRow(GetSelectedLadderLine());
        }

        #endregion

        #region DeleteLadderLine

        public bool DeleteLadderLineCommandCanExecute()
        {
            return CurrentProject != null && 
                   !ApplicationContext.IsConnected &&
                   SelectedRung != null &&
                   SelectedRung.IsLadderSelected &&
                   SelectedRung.CanEditRung && 
                   SelectedRung.SelectedElements.Count() == 1 &&
                   SelectedRung.LadderElements.Any(e => !e.IsEmpty);
        }

        public void DeleteLadderLineCommandExecute()
        {
            if (!DeleteLadderLineCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "DeleteLadderLineCommandExecute",
                                                                  "DeleteLadderLineCommandCanExecute"));
            }
            SelectedRung.DeleteRow(GetSelectedLadderLine());
        }

        #endregion

        #region InsertLadderColumn

        public bool InsertLadderColumnCommandCanExecute()
        {
            // The grid is capped at 30 columns.
            return CurrentProject != null
                   && !ApplicationContext.IsConnected
                   && SelectedRung != null
                   && SelectedRung.IsLadderSelected
                   && SelectedRung.CanEditRung
                   && SelectedRung.SelectedElements.Count() == 1
                   && ColumnCount < 30;
        }

        public void InsertLadderColumnCommandExecute()
        {
            if (!InsertLadderColumnCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "InsertLadderColumnCommandExecute",
                                                                  "InsertLadderColumnCommandCanExecute"));
            }

            int selectedColumn = GetSelectedLadderColumn();

            // If the rung cannot make room within the current width, the user may grow the grid by
            // one column; the insert is then retried once.
            if (!SelectedRung.TryInsertColumn(selectedColumn))
            {
                bool confirm = _programController.AttachedView.ConfirmIncreaseColumnCount();
                if (confirm)
                {
                    IncreaseColumnCountExecute();
                    SelectedRung.TryInsertColumn(selectedColumn);
                }
            }
        }

        #endregion

        #region IncreaseColumnCount

        public bool IncreaseColumnCountCanExecute()
        {
            return !ApplicationContext.IsConnected
                   && Pou.RungEntities.Any()
                   && ColumnCount < 30;
        }

        public void IncreaseColumnCountExecute()
        {
            if (!IncreaseColumnCountCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "IncreaseColumnCountExecute",
                                                                  "IncreaseColumnCountCanExecute"));
            }
            var stopWatch = Stopwatch.StartNew();
            // Grows the grid by exactly one column through the shared column update.
            UpdateColumnCount(1);
            stopWatch.Stop();
            this.LogDebug("IncreaseColumnCountExecute done in " + stopWatch.Elapsed);
        }

        #endregion

        #region DeleteLadderColumn

        public bool DeleteLadderColumnCommandCanExecute()
        {
            return !ApplicationContext.IsConnected &&
                   SelectedRung != null &&
                   SelectedRung.IsLadderSelected &&
                   SelectedRung.CanEditRung &&
                   SelectedRung.SelectedElements.Count() == 1;
        }

        public void DeleteLadderColumnCommandExecute()
        {
            if (!DeleteLadderColumnCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "DeleteLadderColumnCommandExecute",
                                                                  "DeleteLadderColumnCommandCanExecute"));
            }
            SelectedRung.RemoveColumn(GetSelectedLadderColumn());
        }

        #endregion

        #region ReduceColumnCount

        public bool ReduceColumnCountCanExecute()
        {
            // The grid cannot be reduced below 11 columns.
            return !ApplicationContext.IsConnected
                   && Pou.RungEntities.Any()
                   && ColumnCount > 11;
        }

        public void ReduceColumnCountExecute()
        {
            if (!ReduceColumnCountCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ReduceColumnCountExecute",
                                                                  "ReduceColumnCountCanExecute"));
            }

            // If the rungs cannot give up a column, the reduction is refused with a message;
            // otherwise exactly one column is removed.
            int columnByCurrentPou = FindMinimumColumnAfterPotentialSomb();

            if (columnByCurrentPou == ColumnCount)
            {
                _programController.AttachedView.DisplayReduceColumnCountImpossible();
            }
            else
            {
                var stopWatch = Stopwatch.StartNew();
                UpdateColumnCount(-1);
                stopWatch.Stop();
                this.LogDebug("ReduceColumnCountExecute done in " + stopWatch.Elapsed);
            }
        }

        public void UpdateColumnCount(int columnToAddOrRemove, bool addTransaction=true)
        {
            
            SECursor.OverrideCursor = Cursors.Wait;
            // Only the copy's name is used below, for the column change record.
            ProgramOrganizationUnits copyOldPou = null;
            if (_pou is PeriodicPou)
            {
                copyOldPou = new PeriodicPou((PeriodicPou)_pou, _pou.Id);
            }
            else if (_pou is EventPou)
            {
                copyOldPou = new EventPou((EventPou)_pou, _pou.Id);
            }
            else if (_pou is FreePou)
            {
                copyOldPou = new FreePou((FreePou)_pou, _pou.Id);
            }

            if (_pou is IlLadderPou)
            {
                copyOldPou = new IlLadderPou((IlLadderPou)_pou, _pou.Id, _pou.PouIndex);
            }

            if (copyOldPou == null)
            {
                throw new NotImplementedException("the pou type is unknown");
            }

            var transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
            // Transactions are off while every rung changes, so the individual rung edits are not
            // recorded. One column change is recorded afterwards when addTransaction is true.
            transactionManager.IsEnable = false;
            // The pou count changes first; its notification updates ColumnCount on this controller
            // through the pou handler.
            _pou.ColumnCount += columnToAddOrRemove;
            _dirtyService.StackDeactivation(false);
            if (columnToAddOrRemove > 0)
            {
                foreach (RungController controller in Rungs)
                {
                    controller.AddExtraColumn(columnToAddOrRemove);
                }
            }
            else
            {
                foreach (RungController controller in Rungs)
                {
                    // Removal passes the number of columns to remove and the new width. For
                    // example, going from 12 to 11 calls RemoveColumns(1, 11).
                    controller.RemoveColumns(-1 * columnToAddOrRemove, _pou.ColumnCount);
                }
            }
            transactionManager.IsEnable = true;
            if (addTransaction)
            {
                ProgramWorkspaceControllerChanges.ChangeColumnNumber(columnToAddOrRemove, copyOldPou.Name, Pou);
            }
            _dirtyService.UnStackDeactivation(false);
            SECursor.OverrideCursor = null;
        }

        #endregion

        #region DeleteSelectedLadderItems

        public void DeleteSelectedLadderItemsExecute()
        {
            if (DeleteSelectedLadderItemsCanExecute())
            {
                // Removes the selected elements of every rung.
                foreach (RungController rung in Rungs)
                {
                    rung.RemoveElements(rung.SelectedElements.ToList());
                }
            }
        }

        public bool DeleteSelectedLadderItemsCanExecute()
        {
            if (SelectedRung != null &&
                SelectedRung.CanEditRung &&
                SelectedRung.SelectedElements.Any() &&
                !SelectedRung.SelectedElements.All(elnt => elnt.IsEmpty))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region CutSelectedLadderItems

        public bool CanCopyCutSelectedLadderItems()
        {
            bool elementFound = false;
            foreach (RungController rung in Rungs)
            {
                // Allowed only when exactly one rung is an editable ladder rung with selected
                // elements; a second such rung ends the scan with false.
                if (rung != null && rung.IsLadderSelected && rung.CanEditRung
                    && rung.LadderElements.Any(i => i.IsSelected)
                    )
                {
                    if (elementFound)
                    {
                        return false;
                    }
                    elementFound = true;
                }
            }

            return elementFound;
        }

        public void CutSelectedLadderItems()
        {
            if (!CanCopyCutSelectedLadderItems())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CutSelectedLadderItems",
                                                                  "CanCopyCutSelectedLadderItems"));
            }
            // Nothing is copied or deleted while any floating element exists. The copy and delete
            // are grouped between Begin and End markers.
            if (CanDeleteSelectedLadderItems())
            {
                ProgramWorkspaceControllerChanges.BeginCutLadderElements();
                PrepareSelectedLadderItemsCopy();
                DeleteSelectedLadderItemsExecute();
                ProgramWorkspaceControllerChanges.EndCutLadderElements();
            }
        }

        #endregion

        #region CopySelectedLadderItems

        public void CopySelectedLadderItems()
        {
            if (!CanCopyCutSelectedLadderItems())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CopySelectedLadderItems",
                                                                  "CanCopyCutSelectedLadderItems"));
            }
            PrepareSelectedLadderItemsCopy();
        }

        #endregion

        #region PasteLadderItems

        public bool CanPasteLadderItems()
        {
            if (SelectedRung != null && SelectedRung.CanEditRung && SelectedRung.IsLadderSelected)
            {
                List<LadderEntity> content = ClipboardHelper<List<LadderEntity>>.GetDataFromClipboard();
                if (content != null && content.Any())
                {
                    // Online, an element type forbidden online blocks the paste; the rung decides
                    // the rest.
                    if (!ApplicationContext.IsConnected || !content.Any(e => e.ElementType.IsForbiddenOnline()))
                    {
                        return SelectedRung.CanPasteEntities(content);
                    }
                }
            }
            return false;
        }

        public void PasteLadderItems()
        {
            if (!CanPasteLadderItems())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "PasteLadderItems",
                                                                  "CanPasteLadderItems"));
            }

            SECursor.OverrideCursor = Cursors.Wait;
            List<LadderEntity> content = ClipboardHelper<List<LadderEntity>>.GetDataFromClipboard();
            // The clipboard is read again here, after the check above.
            SelectedRung.PasteEntities(content);
            SECursor.OverrideCursor = null;
        }

        #endregion

        #endregion

        #region IL Edition

        public bool CanInsertNewLine(int position)
        {
            return SelectedRung != null && SelectedRung.CanBeEntered(position);
        }

        public void InsertNewLine(object obj)
        {
            // Only a tuple of a line view model and an int is handled; any other argument is
            // ignored.
            var arg = obj as Tuple<InstructionLineViewModel, int>;
            if (arg != null)
            {
                if (!CanInsertNewLine(arg.Item1.SerialNumber))
                {
                    throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "InsertNewLine",
                                                                      "CanInsertNewLine"));
                }
                SelectedRung.InsertNewLineCommand.Execute(obj);
            }
        }

        public bool CanDeleteInstructions()
        {
            // Only IL rungs with no line in edition can delete instructions.
            return SelectedRung != null && SelectedRung.DeleteInstructionsCommand.CanExecute(null) &&
                   !SelectedRung.AnyIlLineInEdition() && !SelectedRung.IsLadderSelected;
        }

        public void DeleteInstructions()
        {
            if (!CanDeleteInstructions())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "DeleteInstructions",
                                                                  "CanDeleteInstructions"));
            }
            SelectedRung.DeleteInstructionsCommand.Execute(null);
        }

        public bool CanSelectAllIlLine()
        {
            return SelectedRung != null && !SelectedRung.AnyIlLineInEdition();
        }

        public void SelectAllIlLine()
        {
            if (!CanSelectAllIlLine())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "SelectAllIlLine",
                                                                  "CanSelectAllIlLine"));
            }
            SelectedRung.SelectAllIlLine();
        }

        public bool CanUnSelectAllInstructionsLines()
        {
            return SelectedRung != null;
        }

        public void UnSelectAllInstructionsLines()
        {
            if (!CanUnSelectAllInstructionsLines())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand,
                                                                  "UnSelectAllInstructionsLines", "CanUnSelectAllInstructionsLines"));
            }
            SelectedRung.UnSelectAllInstructionsLines();
        }

        public void ChangeLine(int previousLine, int futureLine)
        {
            SelectedRung.ChangeLine(previousLine, futureLine);
        }

        public void SwitchIlComment()
        {
            SelectedRung.SwitchIlComment();
        }
        #endregion

        public void RenameSelectedRungCommandExecute()
        {
            if (!RenameSelectedRungCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "RenameSelectedRungCommandExecute",
                                                                  "RenameSelectedRungCommandCanExecute"));
            }
            SelectedRung.IsRenamed = true;
        }

        public bool RenameSelectedRungCommandCanExecute()
        {
            return SelectedRung != null && !CurrentProject.IsPasswordLocked && !ApplicationContext.IsConnected;
        }

        public bool ConvertSelectedPouCanExecute(String language)
        {
            // Needs no pending changes on any rung and at least one convertible rung in another
            // language.
            if (!CurrentProject.IsPasswordLocked
                && !ApplicationContext.OperationInProgress
                && !ApplicationContext.IsSimuLaunched
                && _rungControllers.All(e => !e.RungViewModel.HasPendingChanges))
            {
                return _rungControllers.Any(rung => rung.CanConvert && rung.SelectedLanguage != language);
            }
            else
            {
                return false;
            }
        }

        public bool ConvertSelectedPouExecute(String language, bool notifyErrors = true)
        {
            _dirtyService.StackDeactivation(true);
            _undoManager.ClearStack();
            bool ok = true;
            bool containsNotConvertibleRung = false;
            foreach (RungController rungController in _rungControllers)
            {
                rungController.RemoveEmptyLines();
                bool authorizeConvert = true;
                // Online, each convertible rung is checked by the validation service. Refused
                // rungs are skipped and reported once at the end.
                if (ApplicationContext.IsConnected && rungController.CanConvert)
                {
                    authorizeConvert = _programValidationService.CanRungBeConverted(rungController);
                    if (!authorizeConvert)
                    {
                        containsNotConvertibleRung = true;
                    }
                }

                if (rungController.CanConvert && authorizeConvert)
                {
                    bool operationOk = true;
                    // A rung already in the target language skips the build and only gets its
                    // language updated and revalidated.
                    if (language == RungController.Languages[1] && rungController.IsLadderSelected)
                    {
                        // Errors are reported only until the first failure: ok && notifyErrors
                        // becomes false once a rung fails.
                        operationOk = _programValidationService.BuildILProgram(rungController, false, ok && notifyErrors);
                    }
                    else if (language == RungController.Languages[0] && !rungController.IsLadderSelected)
                    {
                        operationOk = _programValidationService.BuildLadderProgram(rungController, ok && notifyErrors);
                    }

                    if (operationOk)
                    {
                        rungController.UpdateSelectedLanguageAfterConversion(language);
                        if (rungController.IsLadderSelected)
                        {
                            _programValidationService.ValidateLadderRung(rungController);
                            foreach (LadderElementViewModel elem in rungController.LadderElements)
                            {
                                _debugMessageService.UpdateLadderMessage(rungController, elem);
                            }
                        }
                        else
                        {
                            rungController.ClearLadder(true);
                            _programValidationService.ValidateIlProgram(rungController);
                        }
                    }
                    else
                    {
                        // A failure does not stop the loop; the remaining rungs are still
                        // converted, but the result is false.
                        ok = false;
                    }
                }
            }
            if (ApplicationContext.IsConnected)
            {
                if (containsNotConvertibleRung)
                {
                    AttachedView.Display(LocalizationResources.LadderIlConversionRungsCannotBeConverted,
                                         LocalizationResources.InformationMessageTitle, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Warning);
                }
            }

            _dirtyService.UnStackDeactivation(true);
            RaisePropertyChanged("IsOneRungInLadder");
            RaisePropertyChanged("IsOneRungInIl");

            return ok;
        }

        private IEnumerable<LadderElementViewModel> GetAllSelectedLadderItems()
        {
            return Rungs.SelectMany(rung => rung.SelectedElements.ToList());
        }        

        /// <summary>
        ///     Get the row where to add a new line/column
        /// </summary>
        /// <returns></returns>
        private int GetSelectedLadderLine()
        {
            // The first selected element wins, then the view's current cell, then row 0.
            if (SelectedRung.SelectedElements.Any())
            {
                return SelectedRung.SelectedElements.First().Row;
            }
            if (SelectedRung.AttachedView != null)
            {
                LadderCell rowSelected = SelectedRung.AttachedView.GetCurrentCell();
                if (rowSelected != null)
                {
                    return rowSelected.Row;
                }
            }
            return 0;
        }

        /// <summary>
        ///     Get the column where to add a new line/column
        /// </summary>
        /// <returns></returns>
        private int GetSelectedLadderColumn()
        {
            LadderCell currentCell = null;
            if (SelectedRung.AttachedView != null)
            {
                currentCell = SelectedRung.AttachedView.GetCurrentCell();
            }
            // For an element wider than one cell, the current cell's column is used when that cell
            // lies on the element. For example, a width-3 element at column 4 with the cursor on
            // column 6 returns 6.
            if (SelectedRung.SelectedElements.Any())
            {
                LadderElementViewModel selecedElem = SelectedRung.SelectedElements.First();
                // Handle (disgusting) case of multi cell element, to simplify code having the cell matching the model always is easier
                // an alternative would have been to make lots of complicated check to stock the element per cell instead of per model type
                // that was a heavy implementation to correct something that shall never get to corruption, better check the root not work inside
                if (selecedElem.Width > 1 && currentCell != null &&
                    SelectedRung.LadderElements.GetItemFromCell(currentCell.Row, currentCell.Column) == selecedElem)
                {
                    return currentCell.Column;
                }
                return selecedElem.Column;
            }
            if (currentCell != null)
            {
                return currentCell.Column;
            }
            return 0;
        }

        private void PrepareSelectedLadderItemsCopy()
        {
            List<LadderEntity> content = new List<LadderEntity>();
            foreach (LadderElementViewModel viewModel in GetAllSelectedLadderItems())
            {
                // Vertical elements without connections are left out; everything else selected,
                // across all rungs, goes to the clipboard in rung order.
                if (viewModel.Connections != Connections.None || !viewModel.IsVertical)
                {
                    content.Add(viewModel.Entity);
                }
            }
            ClipboardHelper<List<LadderEntity>>.SetDataFromClipboard(content);
        }

        private RungEntity PasteRung(RungEntity rung, int index)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            // The clipboard rung is cloned, then inserted with transactions off and multiActions
            // set, so validation and selection are left to PasteRungs.
            var rungClone = (rung.Clone() as RungEntity);
            
            var transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
            transactionManager.IsEnable = false;
            rungClone = InsertBelowOrAddRungCommandExecute(rungClone, index, true);
            transactionManager.IsEnable = true;

            // After a paste into a subroutine, every rung refreshes its position in the unit.
            if (Pou is Subroutine)
            {
                foreach (RungController rungController in _rungControllers)
                {
                    rungController.UpdatePositionInPou();
                }
            }
            if (rungClone != null)
            {
                rungClone.RaisePropertyChanged("RungStatus", true, true);
                ProgramTreeControllerChanges.PasteRung(_pou.Id, rungClone);
            }

            stopWatch.Stop();
            this.LogDebug("PasteRung: Done in " + stopWatch.Elapsed);
            return rungClone;
        }

        public void DeleteAllRungs(bool doValidation)
        {
            DescriptorUsageHelper.UseDescriptorCacheForBinaryInstruction(true);
            // Rungs are deleted last to first over a copy of the list. Validation is skipped per
            // rung and, if requested, runs once at the end.
            foreach (RungController rung in Rungs.ToList().Reverse<RungController>())
            {
                DeleteRungCommandExecute(rung, false);
            }
            DescriptorUsageHelper.UseDescriptorCacheForBinaryInstruction(false);
            if (doValidation)
            {
                _programValidationService.ValidationProgram(ValidationTypes.All);
            }
        }

        public bool CanDeleteSelectedLadderItems()
        {
            // Any floating element on the current rung blocks deleting the selection.
            return SelectedRung != null 
                && SelectedRung.SelectedElements.Any() 
                && !SelectedRung.LadderElements.Any(e => e.IsFloating) 
                && SelectedRung.IsLadderSelected;
        }

        public void SwitchFloatingState(bool enterInEdition)
        {
            if (SelectedRung != null)
            {
                // Toggles: if the rung has floating elements they are dropped in place; otherwise
                // the selected elements start floating.
                if (SelectedRung.LadderElements.Any(e => e.IsFloating))
                {
                    var fixedElements = SelectedRung.LadderElements.Where(e => e.IsFloating).ToList();
                    bool isEditionPossible = SelectedRung.ValidateItemsPosition(fixedElements, true);
                    foreach (LadderElementViewModel element in fixedElements)
                    {
                        // A final element that is not a function block snaps to the right edge;
                        // for example, width 2 in an 11-column unit goes to column 9. Branches are
                        // removed before the move, rebuilt in branching mode, and a row-0 element
                        // completes the rung.
                        if (element.IsFinal && !element.IsFunctionBlock && element.Column + element.Width != Pou.ColumnCount)
                        {
                            var newCell = new LadderCell
                            {
                                Column = Pou.ColumnCount - element.Width,
                                Row =  element.Row,
                                Type = element.ElementType,
                            };
                            // Avoiding the element to be a part of a branch while moving back the element
                            SelectedRung.RemoveBranch();
                            SelectedRung.MoveElement(element, newCell);
                            SelectedRung.ValidateItemsPosition(new List<LadderElementViewModel>() {element}, true);
                            if (IsBranchingEnabled())
                            {
                                SelectedRung.UpdateBranch(element);
                                SelectedRung.ValidateBranchingItem();
                            }
                            if (element.Row == 0)
                            {
                                SelectedRung.CompleteLadder(element);
                            }
                        }
                        element.IsFloating = false;
                        element.IsSelected = true;
                        // Elements are marked multi-selected when more than one element was
                        // floating.
                        element.IsMultiSelected = fixedElements.Count > 1;
                        if (enterInEdition)
                        {
                            // Edition opens only for a single element that is unconfigured or a
                            // comment, when placement allowed it; the tool is then reset to None.
                            if (isEditionPossible && fixedElements.Count == 1)
                            {
                                if (!element.IsConfigured || element.ElementType == ProgramElementTypes.Comment)
                                {
                                    element.EditionIndex = 1;
                                    SelectedTool = ProgramElementTypes.None;
                                }
                            }
                        }
                    }
                }
                else if (SelectedRung.SelectedElements.Any())
                {
                    foreach (LadderElementViewModel element in SelectedRung.SelectedElements)
                    {
                        element.IsFloating = true;
                    }
                }
            }
        }

        public void SelectAllSelectedRungItems()
        {
            // None keeps existing selections, so the explicit clear below is what empties every
            // rung before the current ladder rung is fully selected.
            SelectedTool = ProgramElementTypes.None;
            UnselectAllLadderItems();
            if (SelectedRung != null && SelectedRung.IsLadderSelected)
            {
                foreach (LadderElementViewModel item in SelectedRung.LadderElements)
                {
                    item.IsSelected = true;
                    item.IsMultiSelected = SelectedRung.LadderElements.Count > 1;
                }
            }
        }

        public void UpdateLadderSelection(Key direction)
        {
            _dirtyService.StackDeactivation(false);
            if (SelectedRung != null)
            {
                LadderElementViewModel lastSelectedCell = null;
                // With nothing selected, a floating element becomes the cursor. Otherwise Right
                // starts at cell (0,0), creating an empty element if needed; other keys pass null.
                if (!SelectedRung.SelectedElements.Any())
                {
                    LadderElementViewModel currentElement = SelectedRung.LadderElements.FirstOrDefault(e => e.IsFloating);
                    if (currentElement != null)
                    {
                        lastSelectedCell = currentElement;
                    }
                    else if (direction == Key.Right)
                    {
                        lastSelectedCell =  SelectedRung.LadderElements.FirstOrDefault(e => e.Row == 0 && e.Column == 0);
                        if (lastSelectedCell == null)
                        {
                            lastSelectedCell = SelectedRung.AddNewElement(new LadderCell { Row = 0, Column = 0, Type = ProgramElementTypes.None, Connection = Connections.None }, false);
                            lastSelectedCell.IsFloating = false;
                        }
                    }
                    _lastSelectedCell = lastSelectedCell;
                    UpdateLadderSelection(lastSelectedCell, true);
                }
                else if (SelectedRung.SelectedElements.All(e => !e.IsFloating))
                {
                    // A placed selection moves the cursor from the last selected cell: Up and Left
                    // by one, Down by the cell height up to row 254, Right by its width within the
                    // grid. For example, a width-2 element at column 3 moving Right lands on
                    // column 5.
                    int newRow = _lastSelectedCell.Row;
                    int newColumn = _lastSelectedCell.Column;
                    switch (direction)
                    {
                        case Key.Up:
                            if (_lastSelectedCell.Row > 0)
                            {
                                newRow--;
                            }
                            break;
                        case Key.Down:
                            if (_lastSelectedCell.Row < 254)
                            {
                                newRow += _lastSelectedCell.Height;
                            }
                            break;
                        case Key.Right:
                            if (_lastSelectedCell.Column + _lastSelectedCell.Width < Pou.ColumnCount)
                            {
                                newColumn +=  _lastSelectedCell.Width;
                            }
                            break;
                        case Key.Left:
                            if (_lastSelectedCell.Column > 0)
                            {
                                newColumn--;
                            }
                            break;
                    }

                    lastSelectedCell = SelectedRung.LadderElements.GetItemFromCell(newRow, newColumn);
                    // An empty target cell gets a placeholder element so it can carry the
                    // selection.
                    if (lastSelectedCell == null)
                    {
                        lastSelectedCell = SelectedRung.AddNewElement(new LadderCell { Row = newRow, Column = newColumn, Type = ProgramElementTypes.None, Connection = Connections.None }, false);
                        lastSelectedCell.IsFloating = false;
                    }
                    _lastSelectedCell = lastSelectedCell;
                    UpdateLadderSelection(lastSelectedCell, true);
                }
                else if (SelectedRung.SelectedElements.All(e => e.IsFloating))
                {
                    // Floating selections move as a block by one cell, and only if every element's
                    // move is valid; one invalid element cancels the whole move. Down uses the
                    // view's row count when a view is attached, 255 otherwise.
                    bool shouldValidate = false;
                    switch (direction)
                    {
                        case Key.Right:
                            foreach (LadderElementViewModel selectedElement in SelectedRung.SelectedElements)
                            {
                                if (!LadderHelper.IsMoveValid(selectedElement, 1, 0, 255, Pou.ColumnCount))
                                {
                                    // Each early return lifts the dirty deactivation taken at the
                                    // top.
                                    _dirtyService.UnStackDeactivation(false);
                                    return;
                                }
                            }
                            SelectedRung.RemoveBranch();
                            SelectedRung.MoveElements(SelectedRung.SelectedElements,0, 1);
                            shouldValidate = true;
                            break;
                        case Key.Left:
                            foreach (LadderElementViewModel selectedElement in SelectedRung.SelectedElements)
                            {
                                if (!LadderHelper.IsMoveValid(selectedElement, -1, 0, 255, Pou.ColumnCount))
                                {
                                    _dirtyService.UnStackDeactivation(false);
                                    return;
                                }
                            }
                            SelectedRung.RemoveBranch();
                            SelectedRung.MoveElements(SelectedRung.SelectedElements, 0, -1);
                            shouldValidate = true;
                            break;
                        case Key.Up:
                            foreach (LadderElementViewModel selectedElement in SelectedRung.SelectedElements)
                            {
                                if (!LadderHelper.IsMoveValid(selectedElement, 0, -1, 255, Pou.ColumnCount))
                                {
                                    _dirtyService.UnStackDeactivation(false);
                                    return;
                                }
                            }
                            SelectedRung.RemoveBranch();
                            SelectedRung.MoveElements(SelectedRung.SelectedElements, -1, 0);
                            shouldValidate = true;
                            break;
                        case Key.Down:
                            int rows = 255;
                            if (SelectedRung.AttachedView != null)
                            {
                                rows = SelectedRung.AttachedView.LadderRowsCount;
                            }
                            foreach (LadderElementViewModel selectedElement in SelectedRung.SelectedElements)
                            {
                                if (!LadderHelper.IsMoveValid(selectedElement, 0, 1, rows, Pou.ColumnCount))
                                {
                                    _dirtyService.UnStackDeactivation(false);
                                    return;
                                }
                            }
                            SelectedRung.RemoveBranch();
                            SelectedRung.MoveElements(SelectedRung.SelectedElements, 1, 0);
                            shouldValidate = true;
                            break;
                        default:
                            break;
                    }
                    if (shouldValidate)
                    {
                        // A single moved element reconnects branches when branching is enabled.
                        if (SelectedRung.SelectedElements.Count() == 1 && IsBranchingEnabled())
                        {
                            var element = SelectedRung.SelectedElements.First();
                            SelectedRung.UpdateBranch(element);
                        }
                    }
                }
            }
            _dirtyService.UnStackDeactivation(false);
        }

        public bool IsBranchingEnabled()
        {
            // Branch mode, or any of the four connection tools, enables branching.
            if (IsBranchMode)
            {
                return true;
            }
            switch (ProgramEditorContext.SelectedTool)
            {
                case ProgramElementTypes.VerticalConnection:
                case ProgramElementTypes.RightVerticalConnection:
                case ProgramElementTypes.LeftVerticalConnection:
                case ProgramElementTypes.HorizontalConnection:
                    return true;
                default:
                    break;
            }
            return false;
        }

        public void SelectLadderCell(int row, int column)
        {
            if (SelectedRung == null)
            {
                return;
            }

            // An empty cell gets an unconfigured placeholder so it can hold the selection;
            // UpdateLadderSelection removes it later if it ends up unselected.
            LadderElementViewModel clickedElem = SelectedRung.LadderElements.GetItemFromCell(row, column);
            if (clickedElem == null)
            {
                clickedElem = SelectedRung.AddNewElement(new LadderCell { Row = row, Column = column, Type = ProgramElementTypes.None, Connection = Connections.None }, false);
                clickedElem.IsFloating = false;
            }
            UpdateLadderSelection(clickedElem, false);
        }

        public void UpdateLadderSelection(LadderElementViewModel clickedElement, bool bringIntoView = false)
        {
            ITransactionManager transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
            // The previous transaction state is saved and restored at the end, so placeholders and
            // selection changes made here are not recorded.
            bool oldTransactionValue = transactionManager.IsEnable;
            transactionManager.IsEnable = false;
            if (clickedElement != null)
            {
                // A position of -1 resets the element's selection position.
                clickedElement.SelectionPositionColumn = -1;
                clickedElement.SelectionPositionRow = -1;
            }
            _dirtyService.StackDeactivation(false);
            // When the current rung has no selection, the clicked element becomes both the anchor
            // and the last cell of a new selection.
            if (SelectedRung != null && !SelectedRung.SelectedElements.Any())
            {
                _firstSelectedCell = clickedElement;
                _lastSelectedCell = clickedElement;
            }

            // A plain click deselects every other selected element; in multi-selection mode the
            // current rung keeps its selection.
            if (!IsExtendedSelectionActivated)
            {
                foreach (RungController rung in _rungControllers)
                {
                    if (!IsMultiSelectionActivated || rung != SelectedRung)
                    {
                        foreach (LadderElementViewModel element in rung.SelectedElements.ToList())
                        {
                            if (element != clickedElement)
                            {
                                element.IsSelected = false;
                                element.SelectionPositionColumn = -1;
                                element.SelectionPositionRow = -1;
                            }
                        }
                    }
                }
            }
            else if (IsExtendedSelectionActivated && SelectedRung != null)
            {
                // Extended selection selects every cell in the rectangle between the anchor and
                // the clicked cell, or the view's current cell, creating placeholders for empty
                // cells, and deselects anything outside. For example, anchor (1,2) and click (3,0)
                // select rows 1 to 3, columns 0 to 2.
                LadderElementViewModel firstElementOfSelection = SelectedRung.SelectedElements.LastOrDefault();
                if (firstElementOfSelection != null)
                {
                    LadderCell selectedCell;
                    if (clickedElement != null)
                    {
                        selectedCell = new LadderCell { Row = clickedElement.Row, Column = clickedElement.Column };
                    }
                    else
                    {
                        selectedCell = SelectedRung.AttachedView.GetCurrentCell();
                    }

                    if (selectedCell != null && _firstSelectedCell != null)
                    {
                        int minRow = Math.Min(_firstSelectedCell.Row, selectedCell.Row);
                        int minColumn = Math.Min(_firstSelectedCell.Column, selectedCell.Column);
                        int maxRow = Math.Max(_firstSelectedCell.Row, selectedCell.Row);
                        int maxColumn = Math.Max(_firstSelectedCell.Column, selectedCell.Column);
                        for (int actualRow = minRow; actualRow <= maxRow; actualRow++)
                        {
                            for (int actualColumn = minColumn; actualColumn <= maxColumn; actualColumn++)
                            {
                                LadderElementViewModel actualElement = SelectedRung.LadderElements.GetItemFromCell(actualRow, actualColumn);
                                if (actualElement == null)
                                {
                                    actualElement = SelectedRung.AddNewElement(new LadderCell { Row = actualRow, Column = actualColumn, Type = ProgramElementTypes.None, Connection = Connections.None }, false);
                                    actualElement.IsFloating = false;
                                    actualElement.SelectionPositionColumn = -1;
                                    actualElement.SelectionPositionRow = -1;
                                }
                                actualElement.IsSelected = true;
                            }
                        }

                        foreach (LadderElementViewModel selectedElement in SelectedRung.SelectedElements)
                        {
                            if (selectedElement.Row > maxRow || selectedElement.Row < minRow || selectedElement.Column > maxColumn || selectedElement.Column < minColumn)
                            {
                                selectedElement.IsSelected = false;
                                selectedElement.IsMultiSelected = false;
                                selectedElement.SelectionPositionColumn = -1;
                                selectedElement.SelectionPositionRow = -1;
                            }
                        }
                    }
                }

                // On remove the possible unwanted created simple cells because of the Pressing and Dragging
                foreach (LadderElementViewModel selectedElement in SelectedRung.SelectedElements)
                {
                    // Unselected, unconnected elements other than the anchor and last cell are
                    // removed from the rung.
                    if (selectedElement != _firstSelectedCell && selectedElement != _lastSelectedCell && !selectedElement.IsSelected && selectedElement.Connections == Connections.None)
                    {
                        SelectedRung.RemoveElement(selectedElement);
                    }
                }
            }

            if (!IsExtendedSelectionActivated && clickedElement != null)
            {
                bool oldValue = clickedElement.IsSelected;
                // In multi-selection mode a click toggles the element; otherwise it always selects
                // it. For example, an already selected element becomes unselected only with
                // multi-selection active.
                clickedElement.IsSelected = !oldValue || (oldValue && !IsMultiSelectionActivated);
                if (clickedElement.IsSelected)
                {
                    clickedElement.IsMultiSelected = GetAllSelectedLadderItems().Count() > 1;
                }
            }

            // Remove potentialy create elements for extended selection and clicked on emptry element
            if (SelectedRung != null)
            {
                // Unselected, unconnected empty or connector elements on the current rung are
                // removed, clearing placeholders left by navigation and rectangles.
                SelectedRung.RemoveElements(SelectedRung.LadderElements.Where(e => !e.IsSelected && e.Connections == Connections.None && (e.ElementType == ProgramElementTypes.None || e.IsConnector)), true);
            }

            // The clicked element becomes the cursor for keyboard navigation, even when it is
            // null.
            _lastSelectedCell = clickedElement;
            transactionManager.IsEnable = oldTransactionValue;
            _dirtyService.UnStackDeactivation(false);
        }

        public void UpdateIlSelection(int line)
        {
            if (SelectedRung != null)
            {
                // All IL line selections on the current rung are cleared before the one line is
                // selected.
                SelectedRung.UnSelectAllInstructionsLines();
                SelectedRung.SelectIlLine(line, true);
            }
        }

        #region Members

        private bool _isMultiSelectionActivated;
        private bool _isExtendedSelectionActivated;
        private bool _isBranchMode;

        /// <summary>
        /// Anchor of a rectangular extended selection; set when selection starts on a rung with
        /// nothing selected or when extended mode is activated.
        /// </summary>
        private LadderElementViewModel _firstSelectedCell;
        /// <summary>
        /// Cursor for arrow-key navigation, replaced on every selection change.
        /// </summary>
        private LadderElementViewModel _lastSelectedCell;

        private ProgramElementTypes _selectedTool;

        #endregion

        public void ActivateLadderMultiSelection()
        {
            _isMultiSelectionActivated = true;
        }

        public void DesactivateLadderMultiSelection()
        {
            _isMultiSelectionActivated = false;
        }

        public void ToggleSelectionOnRung(RungController rung)
        {
            if (_selectedRungs.Contains(rung))
            {
                // At least two rungs must be selected, so the last remaining rung cannot be
                // toggled off. If the current rung is removed, the rung selected before it becomes
                // current.
                if (_selectedRungs.Count > 1)
                {
                    if (rung == SelectedRung)
                    {
                        SelectRung(_selectedRungs.Count > 1 ? _selectedRungs[_selectedRungs.Count - 2] : null, false, true);
                    }
                    _selectedRungs.Remove(rung);
                    RaisePropertyChanged("SelectedRung");
                }
            }
            else
            {
                // A rung not yet selected is added to the selection and becomes current.
                SelectRung(rung, false, true);
            }
        }


        // MultiSelection
        public void ActivateLadderExtendedSelection()
        {
            _isExtendedSelectionActivated = true;
            // The first selected element of the current rung becomes the rectangle anchor and the
            // cursor.
            if (SelectedRung != null && SelectedRung.SelectedElements.Any())
            {
                _firstSelectedCell = SelectedRung.SelectedElements.FirstOrDefault();
                _lastSelectedCell = _firstSelectedCell;
            }
        }

        public void DesactivateLadderExtendedSelection()
        {
            _isExtendedSelectionActivated = false;
        }

        public override void UnsubscribeEvent()
        {
            // Reverses the constructor's subscriptions, then unsubscribes and disposes every rung
            // controller. The rung list handler is detached before clearing, so the Reset raised
            // by Clear triggers no status update.
            base.UnsubscribeEvent();
            LadderSettings.ShortcutSetChanged -= OnLadderSettingsChanged;
            ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;
            _pouViewModel.Renaming -= PouViewModelOnRenaming;
            _pouViewModel.RenamingComment -= PouViewModelOnRenamingComment;
            _pouViewModel.SubroutineNumberChanging -= PouViewModelOnSubroutineNumberChanging;
            _pouViewModel.SubroutineNumberChanged -= PouViewModelOnSubroutineNumberChanged;
            _pou.PropertyChanged -= IlLadderRepresentationOnPropertyChanged;
            _pou.RungEntities.CollectionChanged -= OnRungEntitiesCollectionChanged;
            
            _selectedRungs.CollectionChanged -= SelectedRungsOnCollectionChanged;
            _selectedRungs.Clear();
            _rungControllers.CollectionChanged -= OnCollectionChangedRungControllers;
            foreach (RungController controller in _rungControllers)
            {
                controller.UnsubscribeEvent();
                controller.Dispose();
            }

            _rungControllers.Clear();
            SelectedRung = null;
            PropertyChanged -= OnPropertyChanged;
        }

        public override bool IsActive
        {
            // Always reports active; assignments are ignored.
            get { return true; }
            set { }
        }

        #endregion
    }
}
