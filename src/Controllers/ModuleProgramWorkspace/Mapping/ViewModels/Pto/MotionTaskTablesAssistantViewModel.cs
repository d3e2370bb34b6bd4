namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Abt.Controls.SciChart;
    using Abt.Controls.SciChart.Visuals;
    using Abt.Controls.SciChart.Visuals.Annotations;
    using Business.Helpers;
    using Business.Services.Program;
    using SoMachineBasic.Common.CommonCore.UserNotification;
    using SoMachineBasic.Common.CommonResources;
    using SoMachineBasic.Common.CommonControls;
    using CustomerSoftware.Pace.ShellToolkit.Controls.Input;
    using CustomerSoftware.Pace.ShellToolkit.ViewModel;
    using Entities;
    using Entities.PLCObjects.FunctionBlocks.Enums;
    using Entities.PLCObjects.FunctionBlocks.Pto;
    using Entities.Program;
    using Microsoft.Practices.ServiceLocation;
    using Business.Controllers.Common;
    using SoMachineBasic.Common.CommonCore;

    /// <summary>
    /// Pto configuration window view model
    /// </summary>
    public class MotionTaskTablesAssistantViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        /// <summary>
        /// Motion task table to configure
        /// </summary>
        private readonly MotionTaskTable _motionTaskTable;

        /// <summary>
        /// Window of pto configuration
        /// </summary>
        private Window _window;

        /// <summary>
        /// Apply the motion table configuration.
        /// </summary>
        private ICommand _applyCommand;

        /// <summary>
        /// Cancel the motion table configuration window.
        /// </summary>
        private ICommand _cancelCommand;

        /// <summary>
        /// Insert a new step motion task table
        /// </summary>
        private ICommand _insertLineCommand;

        /// <summary>
        /// Copy steps
        /// </summary>
        private ICommand _copyLineCommand;

        /// <summary>
        /// Erase a motion step configuration (not delete it)
        /// </summary>
        private ICommand _eraseLineCommand;

        /// <summary>
        /// Delete a step motion task table
        /// </summary>
        private ICommand _deleteLineCommand;

        /// <summary>
        /// Cut the motion step configuration (copy and erase)
        /// </summary>
        private ICommand _cutLineCommand;

        /// <summary>
        /// Paste the motion step configuration to the selected line(s)
        /// </summary>
        private ICommand _pasteLineCommand;

        /// <summary>
        /// Move a line up.
        /// </summary>
        private ICommand _moveUpCommand;

        /// <summary>
        /// Move a line down.
        /// </summary>
        private ICommand _moveDownCommand;

        /// <summary>
        /// Update the chart.
        /// </summary>
        private ICommand _computeChartCommand;

        /// <summary>
        /// Available Ptos
        /// </summary>
        private readonly Dictionary<MotionStepTypeEnum, List<MotionTaskTablePtoViewModel>> _availablePtos;

        /// <summary>
        /// ViewModel steps
        /// </summary>
        private readonly ObservableCollection<MotionTaskTableStepViewModel> _steps;

        /// <summary>
        /// Selected line.
        /// </summary>
        private MotionTaskTableStepViewModel _selectedStep;

        /// <summary>
        /// Motion table configured
        /// </summary>
        private bool _isConfigured;

        /// <summary>
        /// Probe event window only
        /// </summary>
        private bool _eventWindowOnly;

        /// <summary>
        /// First position
        /// </summary>
        private string _firstPosition;

        /// <summary>
        /// Last position
        /// </summary>
        private string _lastPosition;

        /// <summary>
        /// If true, some steps are configured with the Probe Event
        /// </summary>
        private bool _probeEventEnabled;

        /// <summary>
        /// Default first position value
        /// </summary>
        private const string FirstPositionDefaultValue = "-2147483648";

        /// <summary>
        /// Default last position value
        /// </summary>
        private const string LastPositionDefaultValue = "2147483647";

        /// <summary>
        /// Number of pto allocated to this project (number of entries)
        /// </summary>
        private readonly Dictionary<MotionStepTypeEnum, int> _ptoAllocation;

        /// <summary>
        /// Allow to check what query validator failed on the last validation check
        /// </summary>
        private readonly Dictionary<string, bool> _assistantPropertiesValidator;

        /// <summary>
        /// Chart for displaying curves
        /// </summary>
        private SciChartSurface _chart;

        /// <summary>
        /// Chart abcissa visible range
        /// </summary>
        private IRange _abscissaVisibleRange;

        /// <summary>
        /// Did we rend the chart at least once ?
        /// </summary>
        private bool _hasChartRendered;

        /// <summary>
        /// Max abscissa visible on chart
        /// </summary>
        private const double ChartMaxVisibleTime = 999999;

        #region Relay Commands Properties

        /// <summary>
        /// Gets the apply command.
        /// </summary>
        /// <value>
        /// The apply command.
        /// </value>
        public ICommand ApplyCommand
        {
            get { return _applyCommand ?? (_applyCommand = new RelayCommand(ApplyCommandExecute, ApplyCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelCommandExecute, CancelCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the insert line command.
        /// </summary>
        /// <value>
        /// The insert line command.
        /// </value>
        public ICommand InsertLineCommand
        {
            get { return _insertLineCommand ?? (_insertLineCommand = new RelayCommand(InsertLineCommandExecute, InsertLineCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the delete line command.
        /// </summary>
        /// <value>
        /// The delete line command.
        /// </value>
        public ICommand DeleteLineCommand
        {
            get { return _deleteLineCommand ?? (_deleteLineCommand = new RelayCommand(DeleteLineCommandExecute, DeleteLineCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the erase line command
        /// </summary>
        public ICommand EraseLineCommand
        {
            get { return _eraseLineCommand ?? (_eraseLineCommand = new RelayCommand(EraseLineCommandExecute, EraseLineCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the copy line command
        /// </summary>
        public ICommand CopyLineCommand
        {
            get { return _copyLineCommand ?? (_copyLineCommand = new RelayCommand(CopyLineCommandExecute, CopyCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the cut line command
        /// </summary>
        public ICommand CutLineCommand
        {
            get { return _cutLineCommand ?? (_cutLineCommand = new RelayCommand(CutLineCommandExecute, CutLineCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the paste line command
        /// </summary>
        public ICommand PasteLineCommand
        {
            get { return _pasteLineCommand ?? (_pasteLineCommand = new RelayCommand(PasteLineCommandExecute, PasteLineCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the move up command.
        /// </summary>
        /// <value>
        /// The move up command.
        /// </value>
        public ICommand MoveUpCommand
        {
            get { return _moveUpCommand ?? (_moveUpCommand = new RelayCommand(MoveUpCommandExecute, MoveUpCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the move down command.
        /// </summary>
        /// <value>
        /// The move down command.
        /// </value>
        public ICommand MoveDownCommand
        {
            get { return _moveDownCommand ?? (_moveDownCommand = new RelayCommand(MoveDownCommandExecute, MoveDownCommandCanExecute)); }
        }

        /// <summary>
        /// Gets the compute chart command.
        /// </summary>
        /// <value>
        /// The compute chart command.
        /// </value>
        public ICommand ComputeChartCommand
        {
            get
            {
                return _computeChartCommand ?? (_computeChartCommand = new RelayCommand(ComputeChartExecute, ComputeChartCanExecute));
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this instance is locked or connected.
        /// </summary>
        public bool IsLockedOrConnected
        {
            get
            {
                // Editing is blocked whenever the context cannot edit the configuration.
                return !ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.CanEditConfiguration;
            }
        }

        /// <summary>
        /// Get if the motion task table should be configured (when checked, the symbol become mandatory)
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                return _isConfigured;
            }
            set
            {
                // A clean change, meaning it does not mark the model dirty by itself.
                if (_isConfigured != value)
                {
                    _isConfigured = value;
                    OnCleanPropertyChanged("IsConfigured");
                }
            }
        }

        /// <summary>
        /// Available all configured ptos
        /// </summary>
        public Dictionary<MotionStepTypeEnum, List<MotionTaskTablePtoViewModel>> AvailablePtos
        {
            get
            {
                return _availablePtos;
            }
        }

        /// <summary>
        /// Gets the steps.
        /// </summary>
        /// <value>
        /// The steps.
        /// </value>
        public ObservableCollection<MotionTaskTableStepViewModel> Steps
        {
            get
            {
                return _steps;
            }
        }

        /// <summary>
        /// Gets or sets the selected step.
        /// </summary>
        /// <value>
        /// The selected step.
        /// </value>
        public MotionTaskTableStepViewModel SelectedStep
        {
            get
            {
                return _selectedStep;
            }

            set
            {
                if (_selectedStep != value)
                {
                    _selectedStep = value;
                    OnCleanPropertyChanged("SelectedStep");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the Probe Event is enabled
        /// </summary>
        public bool ProbeEventEnabled
        {
            get
            {
                return _probeEventEnabled;
            }

            set
            {
                if (_probeEventEnabled != value)
                {
                    // When the probe event goes off, the window also goes off, which resets both
                    // positions.
                    _probeEventEnabled = value;

                    if (!_probeEventEnabled)
                    {
                        EventWindowOnly = false;
                    }

                    OnPropertyChanged("ProbeEventEnabled");
                    OnPropertyChanged("FirstPosition");
                    OnPropertyChanged("LastPosition");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the Event window is enabled
        /// </summary>
        public bool EventWindowOnly
        {
            get
            {
                return _eventWindowOnly;
            }

            set
            {
                if (_eventWindowOnly != value)
                {
                    _eventWindowOnly = value;

                    if (!_eventWindowOnly)
                    {
                        // Without the event window, the positions return to the full int range.
                        // The fields are set directly, so only the notifications below are raised.
                        _firstPosition = FirstPositionDefaultValue;
                        _lastPosition = LastPositionDefaultValue;
                    }

                    OnPropertyChanged("FirstPosition");
                    OnPropertyChanged("LastPosition");
                    OnPropertyChanged("EventWindowOnly");
                }
            }
        }

        /// <summary>
        /// Gets or sets first position.
        /// </summary>
        public string FirstPosition
        {
            get
            {
                return _firstPosition;
            }

            set
            {
                if (_firstPosition != value)
                {
                    _firstPosition = value;
                    // Both positions are re-notified so that the cross-field ordering error
                    // refreshes on the other field too.
                    OnPropertyChanged("FirstPosition");
                    OnPropertyChanged("LastPosition");
                }
            }
        }

        /// <summary>
        /// Gets or sets last position.
        /// </summary>
        public string LastPosition
        {
            get
            {
                return _lastPosition;
            }

            set
            {
                if (_lastPosition != value)
                {
                    _lastPosition = value;
                    OnPropertyChanged("FirstPosition");
                    OnPropertyChanged("LastPosition");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visible range of the abcissa curve chart axis
        /// </summary>
        public IRange AbscissaVisibleRange
        {
            get
            {
                return _abscissaVisibleRange;
            }

            set
            {
                _abscissaVisibleRange = value;
                OnCleanPropertyChanged("AbscissaVisibleRange");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the MotionTaskTablesAssistantViewModel class.
        /// </summary>
        /// <param name="motionTaskTable">Pto to configure</param>
        public MotionTaskTablesAssistantViewModel(MotionTaskTable motionTaskTable)
        {
            if (motionTaskTable == null)
            {
                throw new ArgumentNullException("motionTaskTable");
            }

            _motionTaskTable = motionTaskTable;
            _steps = new ObservableCollection<MotionTaskTableStepViewModel>();
            _availablePtos = new Dictionary<MotionStepTypeEnum, List<MotionTaskTablePtoViewModel>>();
            _assistantPropertiesValidator = new Dictionary<string, bool>();
            _ptoAllocation = new Dictionary<MotionStepTypeEnum, int>();
            _hasChartRendered = false;

            InitializeAvailablePto();
            CleanCurrentViewModel();
        }

        /// <summary>
        /// Override a pto configuration by a given pto configuration (used to paste configuration from one pto to another pto)
        /// NB: we suppose the 2 configurations has the same MotionTaskStepViewModels count !
        /// </summary>
        public void PasteConfiguration(MotionTaskTable motionTaskTable, MotionTaskTable copyAbleFunctionBlock)
        {
            // Fill motion task table entity with steps
            foreach (var stepViewModel in Steps)
            {
                // Steps are matched by number, and each number must appear exactly once in the
                // source. SingleOrDefault throws on duplicates, and a missing step throws here.
                var step = motionTaskTable.MotionSteps.SingleOrDefault(s => s.Step == stepViewModel.Step);
                if (step != null)
                {
                    stepViewModel.Pos = step.Pos;
                    stepViewModel.Distance = step.Distance;
                    stepViewModel.Vel = step.Vel;
                    stepViewModel.Acc = step.Acc;
                    stepViewModel.Dec = step.Dec;
                    stepViewModel.JerkRatio = step.JerkRatio;
                }
                else
                {
                    throw new InvalidOperationException("Each step in the pasted conf must be related to one (and only) current VM step");
                }
            }

            // Address and index are copied from the source block before saving. Saving still
            // requires the model to be valid.
            _motionTaskTable.Address = copyAbleFunctionBlock.Address;
            _motionTaskTable.Index = copyAbleFunctionBlock.Index;
            SaveCurrentViewModel();
        }

        /// <summary>
        /// Apply view models to model
        /// </summary>
        public void ApplyStepViewModelIntoModel()
        {
            foreach (var stepViewModel in Steps)
            {
                // This writes the step values into the entity without saving usages or marking the
                // model clean.
                var step = _motionTaskTable.MotionSteps.SingleOrDefault(s => s.Step == stepViewModel.Step);
                if (step != null)
                {
                    step.Pos = stepViewModel.Pos;
                    step.Distance = stepViewModel.Distance;
                    step.Vel = stepViewModel.Vel;
                    step.Acc = stepViewModel.Acc;
                    step.Dec = stepViewModel.Dec;
                    step.JerkRatio = stepViewModel.JerkRatio;
                }
                else
                {
                    throw new InvalidOperationException("Each step in the pasted conf must be related to one (and only) current VM step");
                }
            }
        }

        /// <summary>
        /// Initialize assistant (window and ptos)
        /// </summary>
        /// <param name="window">Window to close when click ok or cancel</param>
        /// <param name="chart">Chart for displaying curves</param>
        public void InitializeAssistant(Window window, SciChartSurface chart)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }

            if (chart == null)
            {
                throw new ArgumentNullException("chart");
            }

            _window = window;
            _chart = chart;
            _hasChartRendered = false;

            // The free lists and allocation counts are rebuilt from the project each time the
            // dialog opens.
            InitializeAvailablePto();
            AbscissaVisibleRange = new DoubleRange(0, ChartMaxVisibleTime);

            // Reinitialize this VM
            CleanCurrentViewModel();

            // Annotations from the previous table are cleared.
            _chart.Annotations.Clear();
        }

        /// <summary>
        /// Get the first available pto of this type
        /// </summary>
        public MotionTaskTablePtoViewModel GetFirstAvailablePto(MotionStepTypeEnum motionStepType)
        {
            // None, or a type with no list, has no block to offer and returns null.
            if (motionStepType == MotionStepTypeEnum.None || !_availablePtos.ContainsKey(motionStepType))
            {
                return null;
            }

            // Get address already used
            var alreadyUsedPto =
                _steps.Where(e => e.PtoType == motionStepType && e.SelectedPto != null)
                      .Select(e => e.SelectedPto.Address)
                      .ToList();

            // The lowest-index free block is chosen. A block is taken when a step of the same type
            // in this table already holds its address.
            return _availablePtos[motionStepType].OrderBy(e => e.Index).FirstOrDefault(e => !alreadyUsedPto.Contains(e.Address));
        }

        /// <summary>
        /// Disable PLCOpenMotionFunctions if MC_MOVEABS_Pto, MC_MOVEREL_Pto, MC_MOVEVEL_Pto or MC_HALT_Pto has been already by another Motion Table Assistant configured
        /// </summary>
        public void RefreshAvailablePto()
        {
            foreach (var item in Steps)
            {
                // All moveAbsolute pto should be available
                item.IsMoveAbsoluteAvailable = true;

                // All moveRelative pto should be available
                item.IsMoveRelativeAvailable = true;

                // All moveVelocity pto should be available
                item.IsMoveVelocityAvailable = true;

                // All halt pto should be available
                item.IsHaltAvailable = true;

                // All setPosition pto should be available
                item.IsSetPositionAvailable = true;
            }

            if (GetFirstAvailablePto(MotionStepTypeEnum.MoveAbsolute) == null)
            {
                // When no block of a type is free, only steps holding the highest index of that
                // type keep the option. With none held, the maximum is 0.
                int programMaxIndexUsed = _steps.Any(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.MoveAbsolute) ?
                    _steps.Where(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.MoveAbsolute).Max(e => e.SelectedPto.Index) :
                    0;

                foreach (var item in Steps)
                {
                    // This only runs when PtoType is not None. It assumes such a step always has a
                    // SelectedPto.
                    item.IsMoveAbsoluteAvailable = item.PtoType != MotionStepTypeEnum.None && item.SelectedPto.Index == programMaxIndexUsed;
                }
            }

            if (GetFirstAvailablePto(MotionStepTypeEnum.MoveRelative) == null)
            {
                int programMaxIndexUsed = _steps.Any(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.MoveRelative) ?
                    _steps.Where(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.MoveRelative).Max(e => e.SelectedPto.Index) :
                    0;

                foreach (var item in Steps)
                {
                    item.IsMoveRelativeAvailable = item.PtoType != MotionStepTypeEnum.None && item.SelectedPto.Index == programMaxIndexUsed;
                }
            }

            if (GetFirstAvailablePto(MotionStepTypeEnum.MoveVelocity) == null)
            {
                int programMaxIndexUsed = _steps.Any(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.MoveVelocity) ?
                    _steps.Where(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.MoveVelocity).Max(e => e.SelectedPto.Index) :
                    0;

                foreach (var item in Steps)
                {
                    item.IsMoveVelocityAvailable = item.PtoType != MotionStepTypeEnum.None && item.SelectedPto.Index == programMaxIndexUsed;
                }
            }

            if (GetFirstAvailablePto(MotionStepTypeEnum.Halt) == null)
            {
                int programMaxIndexUsed = _steps.Any(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.Halt) ?
                    _steps.Where(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.Halt).Max(e => e.SelectedPto.Index) :
                    0;

                foreach (var item in Steps)
                {
                    item.IsHaltAvailable = item.PtoType != MotionStepTypeEnum.None && item.SelectedPto.Index == programMaxIndexUsed;
                }
            }

            if (GetFirstAvailablePto(MotionStepTypeEnum.SetPosition) == null)
            {
                int programMaxIndexUsed = _steps.Any(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.SetPosition) ?
                    _steps.Where(e => e.SelectedPto != null && e.SelectedPto.PtoType == MotionStepTypeEnum.SetPosition).Max(e => e.SelectedPto.Index) :
                    0;

                foreach (var item in Steps)
                {
                    item.IsSetPositionAvailable = item.PtoType != MotionStepTypeEnum.None && item.SelectedPto.Index == programMaxIndexUsed;
                }
            }
        }

        /// <summary>
        /// Allocate one pto to be used. Pto index is given as parameter.
        /// </summary>
        public bool Allocate(MotionStepTypeEnum ptoType, int ptoIndex)
        {
            // _ptoAllocation holds the count of blocks allocated per type. Any index at or past
            // that count needs one more entry. An index already inside the allocated range returns
            // true with no change.
            int programMaxIndexUsed = _ptoAllocation[ptoType];
            if (ptoIndex >= programMaxIndexUsed)
            {
                var allocatedItems = _ptoAllocation.Values.Sum();
                // 86 is the total number of entries shared by all five types. Once the sum reaches
                // 86, no allocation is made and false is returned.
                if (allocatedItems >= 86)
                {
                    return false;
                }

                // Growing one type takes an entry from every other type, so the highest-index free
                // block of each other type is dropped from its list.
                _ptoAllocation[ptoType]++;

                // Remove unavailable motion ptos
                // By taking always the item with Max Index
                foreach (var type in _ptoAllocation.Keys.Where(e => e != ptoType))
                {
                    if (_availablePtos[type].Any())
                    {
                        var maxIndex = _availablePtos[type].Max(e => e.Index);
                        _availablePtos[type].Remove(_availablePtos[type].First(e => e.Index == maxIndex));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Update SelectedStep available command
        /// </summary>
        public void UpdateSelectedStepAvailability()
        {
            // Refresh step availability
            if (SelectedStep != null && SelectedStep.PtoType != MotionStepTypeEnum.None)
            {
                // Here we calculate the number of steps that we will free
                var delta = Math.Max(GetDeltaToDeallocate(SelectedStep.PtoType, SelectedStep.SelectedPto.Index), 0);
                var newAvailablePtos = new List<MotionTaskTablePtoViewModel>();

                if (delta > 0)
                {
                    // Give all deallocated ptos to the current VM
                    newAvailablePtos = GetNewAvailableAddresses(delta, SelectedStep.PtoType);
                }

                // This the pto we would stole from another function block (we should have 1 MoveAbs, in the worst case we could not check the others)
                if (GetFirstAvailablePto(MotionStepTypeEnum.MoveAbsolute) == null)
                {
                    SelectedStep.IsMoveAbsoluteAvailable = newAvailablePtos.Any(e => e.PtoType == MotionStepTypeEnum.MoveAbsolute) || SelectedStep.PtoType == MotionStepTypeEnum.MoveAbsolute;
                }

                if (GetFirstAvailablePto(MotionStepTypeEnum.MoveRelative) == null)
                {
                    SelectedStep.IsMoveRelativeAvailable = newAvailablePtos.Any(e => e.PtoType == MotionStepTypeEnum.MoveRelative) || SelectedStep.PtoType == MotionStepTypeEnum.MoveRelative;
                }

                if (GetFirstAvailablePto(MotionStepTypeEnum.MoveVelocity) == null)
                {
                    SelectedStep.IsMoveVelocityAvailable = newAvailablePtos.Any(e => e.PtoType == MotionStepTypeEnum.MoveVelocity) || SelectedStep.PtoType == MotionStepTypeEnum.MoveVelocity;
                }

                if (GetFirstAvailablePto(MotionStepTypeEnum.Halt) == null)
                {
                    SelectedStep.IsHaltAvailable = newAvailablePtos.Any(e => e.PtoType == MotionStepTypeEnum.Halt) || SelectedStep.PtoType == MotionStepTypeEnum.Halt;
                }

                if (GetFirstAvailablePto(MotionStepTypeEnum.SetPosition) == null)
                {
                    SelectedStep.IsSetPositionAvailable = newAvailablePtos.Any(e => e.PtoType == MotionStepTypeEnum.SetPosition) || SelectedStep.PtoType == MotionStepTypeEnum.SetPosition;
                }
            }
        }

        /// <summary>
        /// Deallocate one pto to be used. Pto index is given as parameter.
        /// </summary>
        public void Deallocate(MotionStepTypeEnum ptoType, int ptoIndex)
        {
            // Only the highest allocated index of a type can be freed, and only when no step of
            // this table uses a higher index of that type. For example, with 3 allocated, index 2
            // can be released but index 1 cannot.
            if (!_steps.Any(e => e.PtoType == ptoType && e.SelectedPto != null && e.SelectedPto.Index > ptoIndex) && ptoIndex + 1 == _ptoAllocation[ptoType])
            {
                var delta = GetDeltaToDeallocate(ptoType, ptoIndex);

                // A negative delta means something outside this table uses a higher index, which
                // breaks the precondition checked above.
                if (delta < 0)
                {
                    throw new NotSupportedException("delta should not be lower than 0");
                }

                if (delta > 0)
                {
                    // Shrinking this type hands delta entries back to each of the other types, and
                    // their new free blocks are added to the lists.
                    _ptoAllocation[ptoType] -= delta;
                    var newAvailablePtos = GetNewAvailableAddresses(delta, ptoType);
                    foreach (var item in newAvailablePtos)
                    {
                        _availablePtos[item.PtoType].Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the usage for current MotionTaskTablesAssistantViewModel
        /// </summary>
        /// <returns>usage</returns>
        public string GetUsage()
        {
            return string.Format(LocalizationResources.MotionTaskStepUsage, _motionTaskTable.Index);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize available pto.
        /// </summary>
        private void InitializeAvailablePto()
        {
            var plcObjects = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects;

            _availablePtos.Clear();
            _ptoAllocation.Clear();

            // Create available PTO list, filter on motion step Usages collection.
            // Remove from list if current task table contains the line usage
            var availableMcMoveVelocityPto = new List<PtoFunctionBlockBase>(from e in plcObjects.AllPlcObjects().OfType<McMoveVelocityPto>()
                                                                            where e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0
                                                                            select e);
            var availableMcMoveRelativePto = new List<PtoFunctionBlockBase>(from e in plcObjects.AllPlcObjects().OfType<McMoveRelativePto>()
                                                                            where e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0
                                                                            select e);
            var availableMcMoveAbsolutePto = new List<PtoFunctionBlockBase>(from e in plcObjects.AllPlcObjects().OfType<McMoveAbsolutePto>()
                                                                            where e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0
                                                                            select e);
            var availableMcHaltPto = new List<PtoFunctionBlockBase>(from e in plcObjects.AllPlcObjects().OfType<McHaltPto>()
                                                                    where e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0
                                                                    select e);
            var availableMcSetPositionPto = new List<PtoFunctionBlockBase>(from e in plcObjects.AllPlcObjects().OfType<McSetPositionPto>()
                                                                           where e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0
                                                                           select e);

            _availablePtos.Add(MotionStepTypeEnum.MoveVelocity, availableMcMoveVelocityPto.Select(e => new MotionTaskTablePtoViewModel
            {
                Address = e.Address,
                Index = e.Index,
                Symbol = e.Symbol,
                PtoType = MotionStepTypeEnum.MoveVelocity
            }).ToList());
            _availablePtos.Add(MotionStepTypeEnum.MoveRelative, availableMcMoveRelativePto.Select(e => new MotionTaskTablePtoViewModel
            {
                Address = e.Address,
                Index = e.Index,
                Symbol = e.Symbol,
                PtoType = MotionStepTypeEnum.MoveRelative
            }).ToList());
            _availablePtos.Add(MotionStepTypeEnum.MoveAbsolute, availableMcMoveAbsolutePto.Select(e => new MotionTaskTablePtoViewModel
            {
                Address = e.Address,
                Index = e.Index,
                Symbol = e.Symbol,
                PtoType = MotionStepTypeEnum.MoveAbsolute
            }).ToList());
            _availablePtos.Add(MotionStepTypeEnum.Halt, availableMcHaltPto.Select(e => new MotionTaskTablePtoViewModel
            {
                Address = e.Address,
                Index = e.Index,
                Symbol = e.Symbol,
                PtoType = MotionStepTypeEnum.Halt
            }).ToList());
            _availablePtos.Add(MotionStepTypeEnum.SetPosition, availableMcSetPositionPto.Select(e => new MotionTaskTablePtoViewModel
            {
                Address = e.Address,
                Index = e.Index,
                Symbol = e.Symbol,
                PtoType = MotionStepTypeEnum.SetPosition
            }).ToList());

            _ptoAllocation.Add(MotionStepTypeEnum.MoveVelocity, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.FunctionBlocks.GetPtoObjectAllocated(ProgramElementTypes.MC_MOVEVEL_PTO));
            _ptoAllocation.Add(MotionStepTypeEnum.MoveRelative, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.FunctionBlocks.GetPtoObjectAllocated(ProgramElementTypes.MC_MOVEREL_PTO));
            _ptoAllocation.Add(MotionStepTypeEnum.MoveAbsolute, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.FunctionBlocks.GetPtoObjectAllocated(ProgramElementTypes.MC_MOVEABS_PTO));
            _ptoAllocation.Add(MotionStepTypeEnum.Halt, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.FunctionBlocks.GetPtoObjectAllocated(ProgramElementTypes.MC_HALT_PTO));
            _ptoAllocation.Add(MotionStepTypeEnum.SetPosition, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.FunctionBlocks.GetPtoObjectAllocated(ProgramElementTypes.MC_SETPOS_PTO));
        }

        /// <summary>
        /// Gets the index of the programm maximum index used for this type (without ignoring our current line)
        /// </summary>
        /// <param name="ptoType">Pto's type</param>
        /// <returns>Max index used by all motion task table</returns>
        private int GetProgramMaxIndexUsed(MotionStepTypeEnum ptoType)
        {
            // -1 means no other table uses this type. For example, with a ptoIndex of 0, the delta
            // in GetDeltaToDeallocate is then 1.
            int result = -1;
            if (ptoType == MotionStepTypeEnum.Halt)
            {
                // A block counts as used elsewhere when one of its usages differs from this
                // table's usage string. The comparison ignores case.
                if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects().OfType<McHaltPto>().Any(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0))
                {
                    result = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                        .OfType<McHaltPto>().Where(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0)
                        .Max(e => e.Index);
                }
            }
            else if (ptoType == MotionStepTypeEnum.MoveAbsolute)
            {
                if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects().OfType<McMoveAbsolutePto>().Any(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0))
                {
                    result = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                        .OfType<McMoveAbsolutePto>().Where(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0)
                        .Max(e => e.Index);
                }
            }
            else if (ptoType == MotionStepTypeEnum.MoveRelative)
            {
                if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects().OfType<McMoveRelativePto>().Any(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0))
                {
                    result = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                        .OfType<McMoveRelativePto>().Where(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0)
                        .Max(e => e.Index);
                }
            }
            else if (ptoType == MotionStepTypeEnum.MoveVelocity)
            {
                if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects().OfType<McMoveVelocityPto>().Any(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0))
                {
                    result = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                        .OfType<McMoveVelocityPto>().Where(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0)
                        .Max(e => e.Index);
                }
            }
            else if (ptoType == MotionStepTypeEnum.SetPosition)
            {
                if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects().OfType<McSetPositionPto>().Any(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0))
                {
                    result = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                        .OfType<McSetPositionPto>().Where(e => e.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) > 0)
                        .Max(e => e.Index);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the delta of deallocate pto
        /// </summary>
        /// <param name="ptoType">pto type</param>
        /// <param name="ptoIndex">pto index</param>
        /// <returns>the number of element to deallocate</returns>
        private int GetDeltaToDeallocate(MotionStepTypeEnum ptoType, int ptoIndex)
        {
            // Here we calculate the number of programs that we will free
            var maxPtoUsedInProgram = GetProgramMaxIndexUsed(ptoType);
            var stepOtherFB = -1;
            if (_steps.Any(e => e.SelectedPto != null && e.SelectedPto.PtoType == ptoType && e.SelectedPto.Index != ptoIndex))
            {
                stepOtherFB = _steps
                    .Where(e => e.SelectedPto != null && e.SelectedPto.PtoType == ptoType && e.SelectedPto.Index != ptoIndex)
                    .Max(e => e.SelectedPto.Index);
            }

            // Here we calculate the number of programs that we will free
            return ptoIndex - Math.Max(maxPtoUsedInProgram, stepOtherFB);
        }

        /// <summary>
        /// Gets the new available addresses.
        /// The first allocated pto remains, all other programs will be available
        /// </summary>
        /// <param name="delta">Number of new available pto</param>
        /// <param name="ptoType">Pto's type</param>
        /// <returns>new available addresses</returns>
        private List<MotionTaskTablePtoViewModel> GetNewAvailableAddresses(int delta, MotionStepTypeEnum ptoType)
        {
            var newAvailablePtos = new List<MotionTaskTablePtoViewModel>();

            // Create temp available pto for other types.
            // We calculate it from Allocated pt plus (delta)
            foreach (var type in _ptoAllocation.Keys.Where(e => e != ptoType))
            {
                // New candidates run from the current allocated count up to delta more, capped at
                // 86. For example, with 5 allocated and a delta of 2, indexes 5 and 6 are checked.
                for (int i = _ptoAllocation[type]; i < Math.Min(_ptoAllocation[type] + delta, 86); i++)
                {
                    PtoFunctionBlockBase item = null;
                    string address = null;
                    switch (type)
                    {
                        case MotionStepTypeEnum.Halt:
                            item = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                                .OfType<McHaltPto>()
                                .FirstOrDefault(e => e.Index == i);

                            // An index with no object yet, or one used only by this table, is
                            // free. The address is built from the type prefix and the index.
                            if (item == null || item.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0)
                            {
                                address = "%MC_HALT_PTO" + i;
                            }

                            break;
                        case MotionStepTypeEnum.MoveAbsolute:
                            item = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                                .OfType<McMoveAbsolutePto>()
                                .FirstOrDefault(e => e.Index == i);

                            if (item == null || item.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0)
                            {
                                address = "%MC_MOVEABS_PTO" + i;
                            }

                            break;
                        case MotionStepTypeEnum.MoveRelative:
                            item = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                                .OfType<McMoveRelativePto>()
                                .FirstOrDefault(e => e.Index == i);

                            if (item == null || item.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0)
                            {
                                address = "%MC_MOVEREL_PTO" + i;
                            }

                            break;
                        case MotionStepTypeEnum.MoveVelocity:
                            item = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                                .OfType<McMoveVelocityPto>()
                                .FirstOrDefault(e => e.Index == i);

                            if (item == null || item.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0)
                            {
                                address = "%MC_MOVEVEL_PTO" + i;
                            }

                            break;
                        case MotionStepTypeEnum.SetPosition:
                            item = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AllPlcObjects()
                                .OfType<McSetPositionPto>()
                                .FirstOrDefault(e => e.Index == i);

                            if (item == null || item.Usages.Count(u => !string.Equals(u, GetUsage(), StringComparison.OrdinalIgnoreCase)) == 0)
                            {
                                address = "%MC_SETPOS_PTO" + i;
                            }

                            break;
                    }

                    if (!string.IsNullOrEmpty(address))
                    {
                        newAvailablePtos.Add(new MotionTaskTablePtoViewModel
                        {
                            Address = address,
                            Index = i,
                            PtoType = type,
                            Symbol = item != null ? item.Symbol : string.Empty
                        });
                    }
                }
            }

            return newAvailablePtos;
        }

        /// <summary>
        /// Recalculate the HasSymbolUnicityError value for all motion steps
        /// </summary>
        private void ValidateAllSymbols()
        {
            foreach (var step in _steps)
            {
                if (!string.IsNullOrEmpty(step.Symbol))
                {
                    // A symbol already bound to this step's own address is not counted as a
                    // conflict.
                    var addressAlreadyAssigned = SoMachineBasicContext.Instance.PlcObjects.GetAddress(step.Symbol);
                    if (step.SelectedPto != null && string.Equals(step.SelectedPto.Address, addressAlreadyAssigned))
                    {
                        addressAlreadyAssigned = string.Empty;
                    }

                    if (!string.IsNullOrEmpty(addressAlreadyAssigned))
                    {
                        var existingStep = _steps.Where(e => e.SelectedPto != null).FirstOrDefault(e => string.Equals(addressAlreadyAssigned, e.SelectedPto.Address, StringComparison.OrdinalIgnoreCase));
                        if (existingStep != null)
                        {
                            // An address held by another step here is a conflict only if that step
                            // has the same symbol, ignoring case.
                            step.HasSymbolUnicityError = string.Equals(step.Symbol, existingStep.Symbol, StringComparison.OrdinalIgnoreCase);
                        }
                        else
                        {
                            step.HasSymbolUnicityError = true;
                        }
                    }
                    else
                    {
                        // With no address bound, duplicates among this table's steps are the only
                        // conflict.
                        step.HasSymbolUnicityError = _steps.Any(e => e.Step != step.Step && string.Equals(e.Symbol, step.Symbol, StringComparison.OrdinalIgnoreCase));
                    }
                }
                else
                {
                    step.HasSymbolUnicityError = false;
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Called when [motion step viewmodel property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnMotionStepViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("Symbol"))
            {
                // Recheck all symbol validators
                ValidateAllSymbols();
            }
            else if (args.PropertyName.Equals("NextStep"))
            {
                // The probe event is on while any step waits on an input event.
                ProbeEventEnabled = _steps.Any(e => e.NextStep == MotionStepNextEnum.InputEvent);
            }
            else if (args.PropertyName.Equals("PtoType"))
            {
                // The table counts as configured as soon as one step has a type.
                IsConfigured = _steps.Any(e => e.PtoType != MotionStepTypeEnum.None);
            }
        }
        #endregion

        #region Command_Methods
        /// <summary>
        /// Determines whether [is cancel command enabled].
        /// </summary>
        /// <returns>true, if the cancel command is allowed</returns>
        private bool CancelCommandCanExecute()
        {
            return DeepDirty;
        }

        /// <summary>
        /// Execute the cancel command.
        /// </summary>
        private void CancelCommandExecute()
        {
            CleanCurrentViewModel();

            // if window is known, closed it
            if (_window != null)
            {
                _window.Close();
            }
        }

        /// <summary>
        /// Determines whether [is apply command enabled].
        /// </summary>
        /// <returns>true, if the apply command is allowed</returns>
        private bool ApplyCommandCanExecute()
        {
            return DeepDirty && IsValid;
        }

        /// <summary>
        /// Execute the apply command.
        /// </summary>
        private void ApplyCommandExecute()
        {
            SaveCurrentViewModel();

            // if window is known, closed it
            if (_window != null)
            {
                _window.Close();
            }
        }

        /// <summary>
        /// Determines whether [is insert line command enabled].
        /// </summary>
        /// <returns>
        /// true if the last step is not configured
        /// </returns>
        private bool InsertLineCommandCanExecute()
        {
            MotionTaskTableStepViewModel lastStep = _steps.LastOrDefault();

            // Insert needs a free last row to recycle.
            return !IsLockedOrConnected &&
                lastStep != null &&
                lastStep.PtoType == MotionStepTypeEnum.None;
        }

        /// <summary>
        /// Execute the insert line command.
        /// </summary>
        private void InsertLineCommandExecute()
        {
            int selectedIndex = _steps.IndexOf(SelectedStep);
            if (selectedIndex != -1)
            {
                // Insertion relies on the last step being unused, as InsertLineCommandCanExecute
                // requires. That blank row is moved to the selected position, and the list never
                // grows.
                _steps.Move(_steps.Count - 1, Math.Max(selectedIndex, 0));
                // Step numbers are 1-based and follow the list order. Step lookups in the save and
                // paste methods depend on them.
                for (int position = 0; position < _steps.Count; position++)
                {
                    _steps[position].Step = position + 1;
                }

                SelectedStep = _steps[Math.Max(selectedIndex, 0)];
            }
        }

        /// <summary>
        /// Determines whether [is delete line command enabled].
        /// </summary>
        /// <returns>
        /// true if any line is selected
        /// </returns>
        private bool DeleteLineCommandCanExecute()
        {
            return !IsLockedOrConnected &&
                _selectedStep != null;
        }

        /// <summary>
        /// Execute the delete line command.
        /// </summary>
        private void DeleteLineCommandExecute()
        {
            // Delete keeps the row count fixed. It clears the row and moves it to the end.
            _selectedStep.SetDefaultValues(true);

            int selectedIndex = _steps.IndexOf(SelectedStep);
            if (selectedIndex != -1)
            {
                _steps.Move(selectedIndex, _steps.Count - 1);
                for (int position = 0; position < _steps.Count; position++)
                {
                    _steps[position].Step = position + 1;

                }

                // After the move, the row now at the old index is selected. Deleting the last row
                // reselects the cleared row itself.
                SelectedStep = _steps[selectedIndex];
            }
        }

        /// <summary>
        /// Determines whether [is erase line command enabled].
        /// </summary>
        /// <returns>true if the command is enabled</returns>
        private bool EraseLineCommandCanExecute()
        {
            return !IsLockedOrConnected &&
                _selectedStep != null &&
                _selectedStep.PtoType != MotionStepTypeEnum.None;
        }

        /// <summary>
        /// Execute the erase line command
        /// </summary>
        private void EraseLineCommandExecute()
        {
            _selectedStep.SetDefaultValues(true);
        }

        /// <summary>
        /// Determines whether [is line command enabled].
        /// </summary>
        /// <returns>true if the line of this step could be copied in clipboard</returns>
        private bool CopyCommandCanExecute()
        {
            // Copy and cut also need a free block of the same type for a later paste.
            return !IsLockedOrConnected &&
                _selectedStep != null &&
                _selectedStep.PtoType != MotionStepTypeEnum.None &&
                GetFirstAvailablePto(_selectedStep.PtoType) != null;
        }

        /// <summary>
        /// Execute the copy line command
        /// </summary>
        private void CopyLineCommandExecute()
        {
            ClipboardHelper.SetDataFromClipboard(new MotionTaskTableStepLightViewModel(_selectedStep.Step,
                _selectedStep.PtoType,
                _selectedStep.Pos,
                _selectedStep.Distance,
                _selectedStep.Vel,
                _selectedStep.Acc,
                _selectedStep.Dec,
                _selectedStep.JerkRatio,
                _selectedStep.NextStep,
                _selectedStep.Event,
                _selectedStep.Delay,
                _selectedStep.Symbol));
        }

        /// <summary>
        /// Determines whether [is cut line command enabled].
        /// </summary>
        /// <returns>true if the line of this step could be copied in clipboard</returns>
        private bool CutLineCommandCanExecute()
        {
            return !IsLockedOrConnected &&
                _selectedStep != null &&
                _selectedStep.PtoType != MotionStepTypeEnum.None &&
                GetFirstAvailablePto(_selectedStep.PtoType) != null;
        }

        /// <summary>
        /// Execute the cut line command
        /// </summary>
        private void CutLineCommandExecute()
        {
            CopyLineCommandExecute();
            // The copy must run first, because the delete clears the row's values.
            DeleteLineCommandExecute();
        }

        /// <summary>
        /// Determines whether [is paste line command enabled].
        /// </summary>
        /// <returns>true if the configuration step could be paste</returns>
        private bool PasteLineCommandCanExecute()
        {
            if (!IsLockedOrConnected &&
                _selectedStep != null)
            {
                var copiedStepConfiguration = ClipboardHelper.GetDataFromClipboard<MotionTaskTableStepLightViewModel>();
                if (copiedStepConfiguration != null)
                {
                    // Paste is allowed only while a block of the copied type is still free.
                    return GetFirstAvailablePto(copiedStepConfiguration.PtoType) != null;
                }
            }

            return false;
        }

        /// <summary>
        /// Execute the paste line command
        /// </summary>
        private void PasteLineCommandExecute()
        {
            // A clone is taken so that later edits to the step do not change the clipboard data.
            MotionTaskTableStepLightViewModel copiedStepConfiguration = ClipboardHelper.GetCloneDataFromClipboard<MotionTaskTableStepLightViewModel>();
            if (copiedStepConfiguration != null)
            {
                bool applied = true;
                // Overwriting a configured row asks the user first, and answering No leaves the
                // row unchanged.
                if (_selectedStep.PtoType != MotionStepTypeEnum.None)
                {
                    var resp = DialogBoxHelper.Ask(Business.Resources.LocalizationResources.motionTableReplaceStep, Business.Resources.LocalizationResources.dlgRemarkTitle, QuestionResponses.YesNo);
                    applied = resp == QuestionResponses.Yes;
                }

                if (applied)
                {
                    _selectedStep.PtoType = copiedStepConfiguration.PtoType;
                    _selectedStep.Pos = copiedStepConfiguration.Pos;
                    _selectedStep.Distance = copiedStepConfiguration.Distance;
                    _selectedStep.Vel = copiedStepConfiguration.Vel;
                    _selectedStep.Acc = copiedStepConfiguration.Acc;
                    _selectedStep.Dec = copiedStepConfiguration.Dec;
                    _selectedStep.JerkRatio = copiedStepConfiguration.JerkRatio;
                    _selectedStep.Event = copiedStepConfiguration.Event;
                    _selectedStep.Delay = copiedStepConfiguration.Delay;
                    _selectedStep.Symbol = copiedStepConfiguration.Symbol;

                    // Only one step may wait on the input event. If another step already does, the
                    // pasted step gets NoEvent instead.
                    _selectedStep.NextStep = copiedStepConfiguration.NextStep == MotionStepNextEnum.InputEvent && _steps.Any(s => s != _selectedStep && s.NextStep == MotionStepNextEnum.InputEvent) ?
                                                MotionStepNextEnum.NoEvent : copiedStepConfiguration.NextStep;
                }
            }
        }

        /// <summary>
        /// Determines whether [is move up command enabled].
        /// </summary>
        /// <returns>true if the move command is allowed</returns>
        private bool MoveUpCommandCanExecute()
        {
            // Compares indexes, so the first row cannot move up and the last row cannot move down.
            return !IsLockedOrConnected &&
                _selectedStep != null &&
                _steps.Count > 0 &&
                _steps.IndexOf(_steps.First()) != _steps.IndexOf(_selectedStep);
        }

        /// <summary>
        /// Execute the move up command.
        /// </summary>
        private void MoveUpCommandExecute()
        {
            // Moving rows renumbers every step so that the numbers stay contiguous.
            _steps.Move(_steps.IndexOf(_selectedStep), _steps.IndexOf(_selectedStep) - 1);
            for (int position = 0; position < _steps.Count; position++)
            {
                _steps[position].Step = position + 1;
            }
        }

        /// <summary>
        /// Determines whether [is move down command enabled].
        /// </summary>
        /// <returns>true if the move command is allowed</returns>
        private bool MoveDownCommandCanExecute()
        {
            return !IsLockedOrConnected &&
                _selectedStep != null &&
                _steps.Count > 0 &&
                _steps.IndexOf(_steps.Last()) != _steps.IndexOf(_selectedStep);
        }

        /// <summary>
        /// Execute the move down command.
        /// </summary>
        private void MoveDownCommandExecute()
        {
            _steps.Move(_steps.IndexOf(_selectedStep), _steps.IndexOf(_selectedStep) + 1);
            for (int position = 0; position < _steps.Count; position++)
            {
                _steps[position].Step = position + 1;
            }
        }

        /// <summary>
        /// Determines whether [is compute chart command enabled].
        /// </summary>
        /// <returns>true if the chart can be computed</returns>
        private bool ComputeChartCanExecute()
        {
            // The chart needs at least one configured step and a valid model.
            return _steps.Any(e => e.PtoType != MotionStepTypeEnum.None) && IsValid;
        }

        /// <summary>
        /// Execute the compute chart command.
        /// </summary>
        private void ComputeChartExecute()
        {
            SECursor.OverrideCursor = Cursors.Wait;

            var steps = _steps.Select(step => new MotionTaskTableStepLightViewModel(step.Step, step.PtoType, step.Pos, step.Distance, step.Vel, step.Acc, step.Dec, step.JerkRatio, step.NextStep, step.Event, step.Delay, step.Symbol)).ToList();

            // The chart is told whether this is its first render, and the flag is set right after.
            MotionTaskTableChartHelper.DisplayChartDataAndAnnotations(_chart, steps, !_hasChartRendered);

            _hasChartRendered = true;

            // Max throws when the chart has no curve series. This relies on the command guard
            // requiring at least one configured step.
            var maxAbscissa = _chart.SeriesSource.OfType<MotionTaskTableStepCurveViewModel>().Max(e => e.MaxAbscissa);
            // The visible range object is changed in place, so no property change is raised for
            // AbscissaVisibleRange.
            AbscissaVisibleRange.Min = 0d;

            // By default, we show at most 999999 ms (to avoid too much data to display in chart)
            AbscissaVisibleRange.Max = Math.Min(maxAbscissa, ChartMaxVisibleTime);

            // The wait cursor is only reset at the end. An exception above leaves it set.
            SECursor.OverrideCursor = null;
        }

        #endregion

        #region IDirtyViewModel implementation

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <remarks>All steps must be valid and each query validator must be set to true and so with our current implementation of IDataErrorInfo for MotionTaskTableStepViewModel</remarks>
        public bool IsValid
        {
            get
            {
                if (_assistantPropertiesValidator.All(p => p.Value))
                {
                    // Steps are checked only when every queried position passed.
                    return _steps.All(e => e.IsValid);
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value whether an element in the view model has changed
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return Dirty || _steps.Any(e => e.DeepDirty);
            }
        }

        /// <summary>
        /// Save view model data into system model
        /// </summary>
        /// <remarks>Nothing is saved if the view model is not valid</remarks>
        public void SaveCurrentViewModel()
        {
            // An invalid model is silently not saved, although Apply closes the window anyway.
            if (IsValid)
            {
                _motionTaskTable.IsConfigured = IsConfigured;
                _motionTaskTable.ProbeEventWindowOnly = EventWindowOnly;
                _motionTaskTable.FirstPosition = FirstPosition;
                _motionTaskTable.LastPosition = LastPosition;

                // An unconfigured table keeps no symbol or comment.
                if (!IsConfigured)
                {
                    // no symbol if not configured
                    if (!string.IsNullOrEmpty(_motionTaskTable.Symbol))
                    {
                        _motionTaskTable.Symbol = string.Empty;
                    }

                    // no comment if not configured
                    if (!string.IsNullOrEmpty(_motionTaskTable.Comment))
                    {
                        _motionTaskTable.Comment = string.Empty;
                    }
                }

                // Remove all usages for this MotionTaskTable
                foreach (var step in Steps)
                {
                    step.RemoveOldUsage();
                }

                // Set new usages
                foreach (var item in Steps.Where(e => e.PtoType != MotionStepTypeEnum.None))
                {
                    item.AddNewUsage();
                }

                foreach (var item in Steps)
                {
                    item.SaveCurrentViewModel();
                }

                SetClean();
                // Whole-program validation runs after each successful save.
                ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
            }
        }

        /// <summary>
        /// Clean the main view model using the system model as data source
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // Retrieve data from model
            IsConfigured = _motionTaskTable.IsConfigured;
            // Turning off the event window resets both positions to the full int range before the
            // stored values are loaded. The order matters here.
            EventWindowOnly = _motionTaskTable.ProbeEventWindowOnly;
            FirstPosition = _motionTaskTable.FirstPosition;
            LastPosition = _motionTaskTable.LastPosition;

            // Clean step browser
            foreach (var item in _steps)
            {
                // Clearing SelectedPto and unhooking the handler stop old rows from reacting after
                // they are replaced.
                item.SelectedPto = null;
                item.PropertyChanged -= OnMotionStepViewModelPropertyChanged;
                item.SetClean();
            }

            _steps.Clear();

            foreach (var step in _motionTaskTable.MotionSteps.OrderBy(e => e.Step))
            {
                var stepVM = new MotionTaskTableStepViewModel(step, this);
                stepVM.PropertyChanged += OnMotionStepViewModelPropertyChanged;
                _steps.Add(stepVM);
            }

            // When a step already uses the input event, only that step keeps the option available.
            if (_steps.Any(s => s.NextStep == MotionStepNextEnum.InputEvent))
            {
                foreach (var step in _steps)
                {
                    step.IsProbeInputEventAvailable = step.NextStep == MotionStepNextEnum.InputEvent;
                }
            }

            ProbeEventEnabled = _steps.Any(e => e.NextStep == MotionStepNextEnum.InputEvent);
            // Clearing drops stale position errors, and the next binding query rebuilds them.
            _assistantPropertiesValidator.Clear();
            SetClean();
        }

        #endregion

        #region IDataErrorInfo implementation

        /// <summary>
        /// Indexers the specified column name.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>
        /// Error message about field
        /// </returns>
        public string this[string columnName]
        {
            // Every query first marks its column valid in the validator map, so IsValid only fails
            // for columns whose last query returned an error. The map is cleared in
            // CleanCurrentViewModel, and until the view queries again IsValid sees no entries and
            // depends only on the steps.
            get
            {
                // Create a validator for this query
                if (_assistantPropertiesValidator.Keys.Contains(columnName))
                {
                    _assistantPropertiesValidator[columnName] = true;
                }
                else
                {
                    _assistantPropertiesValidator.Add(columnName, true);
                }

                switch (columnName)
                {
                    case "FirstPosition":
                        // Positions are only checked while the probe event and the event window
                        // are both on. Otherwise any text passes, including an empty one.
                        if (!string.IsNullOrEmpty(_firstPosition) && _probeEventEnabled && _eventWindowOnly)
                        {
                            // check if it is a pure integer, between min and max range
                            int firstPosition;
                            if (int.TryParse(_firstPosition, out firstPosition))
                            {
                                // A parsed integer is written back in invariant form, so an input
                                // like "+0012" is stored as "12" without raising a property
                                // change.
                                _firstPosition = firstPosition.ToString(CultureInfo.InvariantCulture);

                                if (firstPosition >= Int32.MinValue && firstPosition <= Int32.MaxValue)
                                {
                                    var lastPositionValue = int.MaxValue;
                                    // If the last position is a %MD reference, it does not parse
                                    // as an integer and the ordering check is skipped. The same
                                    // holds in the mirror check for LastPosition.
                                    if (int.TryParse(_lastPosition, out lastPositionValue) && firstPosition >= lastPositionValue)
                                    {
                                        _assistantPropertiesValidator[columnName] = false;
                                        return LocalizationResources.motionTaskTableFirstPositionShouldBeLowerThanLastPosition;
                                    }
                                }
                                else
                                {
                                    _assistantPropertiesValidator[columnName] = false;
                                    return LocalizationResources.motionTaskTableFirstPositionMustBeIntegerOrMemoryDoubleWord;
                                }
                            }
                            else
                            {
                                // The "%MD" prefix match ignores case, and the index must fall
                                // inside the project's memory double words. For example, "%md5"
                                // becomes "%MD5" when at least six exist.
                                if (_firstPosition.StartsWith("%MD", true, CultureInfo.InvariantCulture) && _firstPosition.Length > 3)
                                {
                                    var index = 0;
                                    if (int.TryParse(_firstPosition.Substring(3), out index))
                                    {
                                        if (index >= 0 && index < SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryDoubleWords.Count)
                                        {
                                            _firstPosition = "%MD" + index;
                                            // This break leaves the switch with the normalized %MD
                                            // text and no error. An index out of range falls
                                            // through to the error below.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        _assistantPropertiesValidator[columnName] = false;
                                        return LocalizationResources.motionTaskTableFirstPositionMustBeIntegerOrMemoryDoubleWord;
                                    }
                                }

                                _assistantPropertiesValidator[columnName] = false;
                                return LocalizationResources.motionTaskTableFirstPositionMustBeIntegerOrMemoryDoubleWord;
                            }
                        }

                        break;

                    // This mirrors FirstPosition. An equal pair such as 10 and 10 is rejected,
                    // because the first position must be strictly lower than the last.
                    case "LastPosition":
                        if (!string.IsNullOrEmpty(_lastPosition) && _probeEventEnabled && _eventWindowOnly)
                        {
                            // check if it is a pure integer, between min and max range
                            int lastPosition;
                            if (int.TryParse(_lastPosition, out lastPosition))
                            {
                                _lastPosition = lastPosition.ToString(CultureInfo.InvariantCulture);

                                if (lastPosition >= Int32.MinValue && lastPosition <= Int32.MaxValue)
                                {
                                    var firstPositionValue = int.MinValue;
                                    if (int.TryParse(_firstPosition, out firstPositionValue) && firstPositionValue >= lastPosition)
                                    {
                                        _assistantPropertiesValidator[columnName] = false;
                                        return LocalizationResources.motionTaskTableFirstPositionShouldBeLowerThanLastPosition;
                                    }
                                }
                                else
                                {
                                    _assistantPropertiesValidator[columnName] = false;
                                    return LocalizationResources.motionTaskTableLastPositionMustBeIntegerOrMemoryDoubleWord;
                                }
                            }
                            else
                            {
                                if (_lastPosition.StartsWith("%MD", true, CultureInfo.InvariantCulture) && _lastPosition.Length > 3)
                                {
                                    var index = 0;
                                    if (int.TryParse(_lastPosition.Substring(3), out index))
                                    {
                                        if (index >= 0 && index < SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryDoubleWords.Count)
                                        {
                                            _lastPosition = "%MD" + index;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        _assistantPropertiesValidator[columnName] = false;
                                        return LocalizationResources.motionTaskTableLastPositionMustBeIntegerOrMemoryDoubleWord;
                                    }
                                }

                                _assistantPropertiesValidator[columnName] = false;
                                return LocalizationResources.motionTaskTableLastPositionMustBeIntegerOrMemoryDoubleWord;
                            }
                        }

                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            // Reading both indexers also refreshes the validator entries for both positions.
            get { return this["FirstPosition"] + this["LastPosition"]; }
        }

        #endregion

        /// <summary>
        /// Unsubscribe from the step view model events
        /// </summary>
        public void UnsubscribeEvent()
        {
            foreach (var item in _steps)
            {
                item.SelectedPto = null;
                item.PropertyChanged -= OnMotionStepViewModelPropertyChanged;
            }
        }
    }
}
