using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
  .ViewModels.HighSpeedCounterViewModels
{
    /// <summary>
    /// Editor state for one counter. The type, mode and dual/quad choices are kept apart from the
    /// model until SaveCurrentViewModel writes them. CleanCurrentViewModel reloads them from the
    /// model and discards any edits.
    /// </summary>
    public class HscAdvancedViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Private Fields

        /// <summary>
        /// This field represent the current hsc func block.
        /// </summary>
        private HighSpeedCounter _highSpeedCounter;

        /// <summary>
        /// This field represent the view model which contains all the view models.
        /// </summary>
        private readonly HighSpeedCounterViewModel _highSpeedCounterViewModel;

        /// <summary>
        /// This field represent the view model to be used when the main hsc type is frequency meter.
        /// </summary>
        private readonly HscFrequencyMeterTypeViewModel _hscFrequencyMeterTypeViewModel;

        /// <summary>
        /// This field represent the view model to be used when the main hsc type is not frequency meter.
        /// </summary>
        private readonly HscMainTypeViewModel _hscMainTypeViewModel;

        /// <summary>
        /// Current configured view model type.
        /// </summary>
        private HscViewModelTypeEnum _viewModelType;

        /// <summary>
        /// Collection of available view model type.
        /// </summary>
        private readonly Array _hscViewModelTypes;

        /// <summary>
        /// Current configured mode.
        /// </summary>
        private HscModeEnum _mode;

        /// <summary>
        /// Available modes for the current hsc.
        /// </summary>
        private readonly Array _hscModes;

        /// <summary>
        /// Current configured dual/quad mode.
        /// </summary>
        private HscDualTypeEnum _dualType;

        /// <summary>
        /// Available dual/quad modes for the current hsc.
        /// </summary>
        private readonly Array _hscDualTypes;

        /// <summary>
        /// This hold if xintu cpu
        /// </summary>
        private readonly bool _isXintuCpu;

        /// <summary>
        /// True if the Hsc is configurable using wizards.
        /// </summary>
        private bool _hscConfigurable;

        /// <summary>
        /// This property indicates if the current hsc is enabled or not.
        /// </summary>
        private bool _isEnable;

        /// <summary>
        /// This property indicates if the main hsc types are enabled or not.
        /// </summary>
        private bool _mainTypesEnabled;

        /// <summary>
        /// This property indicates if the frequency meter hsc type are enabled or not.
        /// </summary>
        private bool _frequencyMeterEnabled;

        /// <summary>
        /// This property holds the index od the current hsc module
        /// </summary>
        private readonly int _hscModuleIndex;

        #endregion

        #region Bindable Properties
        
        /// <summary>
        /// Hsc model
        /// </summary>
        public HighSpeedCounter HighSpeedCounter
        {
            get { return _highSpeedCounter; }
            set
            {
                _highSpeedCounter = value;
                OnPropertyChanged("HighSpeedCounter");
            }
        }

        /// <summary>
        /// This property represent the view model which contains all the other view models.
        /// </summary>
        public HighSpeedCounterViewModel HighSpeedCounterViewModel
        {
            get { return _highSpeedCounterViewModel; }
        }
        /// <summary>
        /// Current Configured view model type.
        /// </summary>
        public HscViewModelTypeEnum ViewModelType
        {
            get { return _viewModelType; }
            set
            {
                if (value != _viewModelType)
                {
                    _viewModelType = value;
                    // The mode is reset before the mapping is applied. That way ApplyMapping sees
                    // the full new combination of type, mode and dual type, not the old mode under
                    // the new type.
                    switch (value)
                    {
                        case HscViewModelTypeEnum.None:
                        case HscViewModelTypeEnum.FrequencyMeter:
                            // Setting Mode also resets DualType, so by the time ApplyMapping runs
                            // all three values have been brought in line.
                            Mode = HscModeEnum.Normal;
                            break;
                        case HscViewModelTypeEnum.Compteur:
                        case HscViewModelTypeEnum.QuadCodeur:
                            Mode = HscModeEnum.Dual;
                            break;
                    }
                    // ApplyMapping is called only on a type change. Mode and dual-type changes
                    // call RefreshMapping instead.
                    ApplyMapping();
                    switch (value)
                    {
                        case HscViewModelTypeEnum.None:
                        case HscViewModelTypeEnum.FrequencyMeter:
                            break;
                        default:
                            // Presets and thresholds belong only to the main counter types, so
                            // they are updated only after the mapping for such a type has been
                            // applied.
                            _hscMainTypeViewModel.UpdatePresetThreshold();
                            break;
                    }
                    OnPropertyChanged("ViewModelType");
                    // This is the last step so that validation sees the final state. Mode has
                    // already validated once along the way.
                    ValidatePresetAndThresholds();
                }
            }
        }

        /// <summary>
        /// Current Configured Mode.
        /// </summary>
        public HscModeEnum Mode
        {
            get { return _mode; }
            set
            {
                // DualType is forced before the mode is stored, and it may call RefreshMapping
                // itself while the old mode is still set. The refresh below then runs again with
                // the new mode.
                switch (value)
                {
                    case HscModeEnum.Normal:
                        DualType = HscDualTypeEnum.Simple;
                        break;
                    case HscModeEnum.OneShot:
                        DualType = HscDualTypeEnum.Simple;
                        break;
                    case HscModeEnum.ModuloLoop:
                        // For ModuloLoop and Dual, the default dual type depends on the current
                        // type. For any other type the dual type is left unchanged.
                        switch (_viewModelType)
                        {
                            case HscViewModelTypeEnum.Compteur:
                                DualType = HscDualTypeEnum.Simple;
                                break;
                            case HscViewModelTypeEnum.QuadCodeur:
                                DualType = HscDualTypeEnum.Quad;
                                break;
                        }
                        break;
                    case HscModeEnum.Dual:
                        switch (_viewModelType)
                        {
                            case HscViewModelTypeEnum.Compteur:
                                DualType = HscDualTypeEnum.Simple;
                                break;
                            case HscViewModelTypeEnum.QuadCodeur:
                                DualType = HscDualTypeEnum.Quad;
                                break;
                        }
                        break;
                }

                // The mapping refresh and the notification run only when the mode actually
                // changes. Validation runs even when the same mode is set again.
                if (value != _mode)
                {
                    _mode = value;
                    RefreshMapping();
                    OnPropertyChanged("Mode");
                }
                ValidatePresetAndThresholds();
            }
        }

        /// <summary>
        /// Current Configured dual/quad mode.
        /// </summary>
        public HscDualTypeEnum DualType
        {
            get { return _dualType; }
            set
            {
                if (value != _dualType)
                {
                    _dualType = value;
                    RefreshMapping();
                    OnPropertyChanged("DualType");
                    ValidatePresetAndThresholds();
                }
            }
        }

        /// <summary>
        /// Collection of available view model type.
        /// </summary>
        public Array HscViewModelTypes
        {
            get { return _hscViewModelTypes; }
        }

        /// <summary>
        /// Available modes for the current hsc.
        /// </summary>
        public Array HscModes
        {
            get { return _hscModes; }
        }

        /// <summary>
        /// Available dual/quad modes for the current hsc.
        /// </summary>
        public Array HscDualTypes
        {
            get { return _hscDualTypes; }
        }

        /// <summary>
        /// True if the Hsc is enable and if the wizard can be used.
        /// </summary>
        public bool HscEditable
        {
            get
            {
                // This depends on both the counter's dedicated inputs and the application-wide
                // edit permission. It is raised with OnCleanPropertyChanged from
                // CleanCurrentViewModel.
                return _hscConfigurable && SoMachineBasicContext.Instance.ApplicationContext.CanEditConfiguration;
            }
        }

        /// <summary>
        /// This property represents the frequency meter hsc view model.
        /// </summary>
        public HscFrequencyMeterTypeViewModel HscFrequencyMeterTypeViewModel
        {
            get { return _hscFrequencyMeterTypeViewModel; }
        }

        /// <summary>
        /// This property represents the main hsc view model.
        /// </summary>
        public HscMainTypeViewModel HscMainTypeViewModel
        {
            get { return _hscMainTypeViewModel; }
        }

        /// <summary>
        /// This property represents wether the current CPU is Xintu or not.
        /// </summary>
        public bool IsXintuCpu
        {
            get { return _isXintuCpu; }
        }

        /// <summary>
        /// This property indicates if the current hsc is enabled or not.
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (value != _isEnable)
                {
                    _isEnable = value;
                    // This uses OnCleanPropertyChanged, so that toggling enablement does not mark
                    // the editor as dirty.
                    OnCleanPropertyChanged("IsEnable");
                }
            }
        }

        /// <summary>
        /// This property indicates if the main hsc types are enabled or not.
        /// </summary>
        public bool AreMainTypesEnabled
        {
            get { return _mainTypesEnabled; }
            set
            {
                if (value != _mainTypesEnabled)
                {
                    _mainTypesEnabled = value;
                    OnCleanPropertyChanged("AreMainTypesEnabled");
                }
            }
        }

        /// <summary>
        /// This property indicates if the frequency meter hsc type are enabled or not.
        /// </summary>
        public bool FrequencyMeterEnabled
        {
            get { return _frequencyMeterEnabled; }
            set
            {
                if (value != _frequencyMeterEnabled)
                {
                    _frequencyMeterEnabled = value;
                    OnCleanPropertyChanged("FrequencyMeterEnabled");
                }
            }
        }

        /// <summary>
        /// This property holds the index of the curretn HSC module
        /// </summary>
        public int HscModuleIndex
        {
            get { return _hscModuleIndex; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="highSpeedCounter">The configured high speed counter.</param>
        /// <param name="highSpeedCounterViewModel">This parameter represents the High-Speed Counter View Model</param>
        /// <param name="cpuReference">This parameter represents the reference of CPU</param>
        /// <exception cref="ArgumentNullException">The function block is null.</exception>
        public HscAdvancedViewModel(HighSpeedCounter highSpeedCounter, HighSpeedCounterViewModel highSpeedCounterViewModel
            , string cpuReference)
        {
            if (highSpeedCounter == null)
            {
                throw new ArgumentNullException("highSpeedCounter");
            }
            // highSpeedCounterViewModel is not checked. Only the model and the CPU reference are
            // required.
            if (cpuReference == null)
            {
                throw new ArgumentNullException("cpuReference");
            }
            _highSpeedCounter = highSpeedCounter;
            _highSpeedCounterViewModel = highSpeedCounterViewModel;
            
            _isXintuCpu = CatalogHelper.IsXintuCpu(cpuReference);

            _hscFrequencyMeterTypeViewModel = new HscFrequencyMeterTypeViewModel(highSpeedCounter, this);
            _hscMainTypeViewModel = new HscMainTypeViewModel(highSpeedCounter, this, cpuReference);
            // Every view model type is offered. Unlike the modes and the dual types, types are not
            // filtered by CPU.
            _hscViewModelTypes = Enum.GetValues(typeof(HscViewModelTypeEnum)).Cast<HscViewModelTypeEnum>().ToArray();

            // When the project's management level does not support modes, OneShot and ModuloLoop
            // are always removed, whatever the CPU allows.
            if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsHscModes(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
            {
                // Each mode the CPU does not allow is left out of the list. Both tests are run
                // again in the later branches, so each CPU check may be called more than once.
                if(!HscHelper.IsOneShotAllowed(cpuReference) && !HscHelper.IsModuloLoopAllowed(cpuReference))
                {
                    _hscModes = Enum.GetValues(typeof(HscModeEnum)).Cast<HscModeEnum>().Where(m => m != HscModeEnum.OneShot && m != HscModeEnum.ModuloLoop).ToArray();
                }
                else if (!HscHelper.IsOneShotAllowed(cpuReference))
                {
                    _hscModes = Enum.GetValues(typeof(HscModeEnum)).Cast<HscModeEnum>().Where(m => m != HscModeEnum.OneShot).ToArray();
                }
                else if (!HscHelper.IsModuloLoopAllowed(cpuReference))
                {
                    _hscModes = Enum.GetValues(typeof(HscModeEnum)).Cast<HscModeEnum>().Where(m => m != HscModeEnum.ModuloLoop).ToArray();
                }
                else
                {
                    _hscModes = Enum.GetValues(typeof(HscModeEnum)).Cast<HscModeEnum>().ToArray();
                }
            }
            else
            {
                _hscModes = Enum.GetValues(typeof(HscModeEnum)).Cast<HscModeEnum>().Where(m => m != HscModeEnum.OneShot && m != HscModeEnum.ModuloLoop).ToArray();
            }
            

            // CwCcw is offered only on CPUs that allow it.
            _hscDualTypes = HscHelper.IsCwCcwAllowed(cpuReference) ? Enum.GetValues(typeof(HscDualTypeEnum)).Cast<HscDualTypeEnum>().ToArray() : Enum.GetValues(typeof(HscDualTypeEnum)).Cast<HscDualTypeEnum>().Where(m => m != HscDualTypeEnum.CwCcw).ToArray();

            // The subscription has to be released through UnsubscribeEvent, or the model keeps
            // this view model alive.
            _highSpeedCounter.PropertyChanged += ModelPropertyChanged;

            _hscModuleIndex = ModuleIndexHelper.GetModuleIndexForAHighSpeedCounterAddress(_highSpeedCounter.Address);

            // These flags are set directly on the fields, so no notification is raised during
            // construction.
            _isEnable = true;
            _mainTypesEnabled = true;
            _frequencyMeterEnabled = true;

            // This runs last, because it needs the children, the mode lists and the subscription
            // to be ready. It loads the editor state from the model and leaves everything clean.
            CleanCurrentViewModel();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Set clean the main view model and all its children.
        /// </summary>
        public void CleanInDepth()
        {
            SetClean();
            // Children are cleaned after this object, so once the call returns DeepDirty is false
            // everywhere.
            _hscFrequencyMeterTypeViewModel.CleanInDepth();
            _hscMainTypeViewModel.CleanInDepth();
        }

        /// <summary>
        /// This function validate all thresholds.
        /// </summary>
        public void ValidateThresholds()
        {
            // This null check can only matter if the method is reached while the constructor is
            // running, before the child has been assigned. For example, Mode validation can run
            // from ModelTypeToViewModelType through a child that calls back.
            if (_hscMainTypeViewModel != null)
            {
                foreach (ThresholdViewModel thrValidtionViewModel in _hscMainTypeViewModel.Thresholds)
                {
                    thrValidtionViewModel.ValidateThreshold();
                }
            }
        }

        /// <summary>
        /// This function validate preset.
        /// </summary>
        public void ValidatePreset()
        {
            if (_hscMainTypeViewModel != null)
            {
                _hscMainTypeViewModel.ValidatePreset();
            }
        }

        /// <summary>
        /// True if the current view model or its children are dirties.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return Dirty || _hscFrequencyMeterTypeViewModel.DeepDirty || _hscMainTypeViewModel.DeepDirty;
            }
        }
        /// <summary>
        /// This property represent the validity of the current hsc view model.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // A None type is always valid. Otherwise only the child for the active type is
                // checked, together with the shared choice errors.
                switch (_viewModelType)
                {
                    case HscViewModelTypeEnum.None:
                        return true;
                    case HscViewModelTypeEnum.FrequencyMeter:
                        return (string.IsNullOrEmpty(GenericError) && _hscFrequencyMeterTypeViewModel.IsValid);
                    default:
                        return (string.IsNullOrEmpty(GenericError) && _hscMainTypeViewModel.IsValid);
                }
            }
        }

        /// <summary>
        /// This function save the current view model into the model.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // Invalid state is not saved, and nothing tells the caller whether the save happened.
            if (IsValid)
            {
                // The model Type is set first. If the model raises PropertyChanged,
                // ModelPropertyChanged reloads the choices from the new type, which should match
                // what was just saved.
                _highSpeedCounter.Type = HscHelper.ViewModelTypeToModelType(_viewModelType, _mode, _dualType);
                switch (_highSpeedCounter.Type)
                {
                    case HscTypeEnum.None:
                        // The inactive child is reset, so that settings belonging to the other
                        // type are not kept in the model.
                        _hscFrequencyMeterTypeViewModel.ResetCurrentViewModel();
                        _hscMainTypeViewModel.ResetCurrentViewModel();
                        break;
                    case HscTypeEnum.FrequencyMeter:
                        _hscFrequencyMeterTypeViewModel.SaveCurrentViewModel();
                        _hscMainTypeViewModel.ResetCurrentViewModel();
                        break;
                    default:
                        _hscFrequencyMeterTypeViewModel.ResetCurrentViewModel();
                        _hscMainTypeViewModel.SaveCurrentViewModel();
                        break;
                }

                // The mapping is refreshed and the I/O usage recomputed only after the children
                // have saved, so both reflect the stored configuration.
                RefreshMapping();
                // ReSharper disable once AssignNullToNotNullAttribute
                _highSpeedCounter.UpdateIoUsage(SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc);
                CleanInDepth();
            }
        }

        /// <summary>
        /// This function clean the current view model from the model.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // The choices are loaded before the children, because RefreshMapping below needs them.
            ModelTypeToViewModelType();
            switch (_highSpeedCounter.Type)
            {
                case HscTypeEnum.None:
                    _hscFrequencyMeterTypeViewModel.ResetCurrentViewModel();
                    _hscMainTypeViewModel.ResetCurrentViewModel();
                    // An unconfigured counter is always editable. For the other types, whether the
                    // counter is editable comes from its dedicated inputs.
                    _hscConfigurable = true;
                    break;
                case HscTypeEnum.FrequencyMeter:
                    _hscFrequencyMeterTypeViewModel.CleanCurrentViewModel();
                    _hscMainTypeViewModel.ResetCurrentViewModel();
                    _hscConfigurable = HighSpeedCounterDefaultConfiguration.IsHscConfigurable(_hscFrequencyMeterTypeViewModel.DedicatedInputs);
                    break;
                default:
                    _hscFrequencyMeterTypeViewModel.ResetCurrentViewModel();
                    _hscMainTypeViewModel.CleanCurrentViewModel();
                    _hscConfigurable = HighSpeedCounterDefaultConfiguration.IsHscConfigurable(_hscMainTypeViewModel.DedicatedInputs);
                    break;
            }
            // RefreshMapping is used here, not ApplyMapping, so the inputs are synchronised for
            // the loaded type and no new default is imposed.
            RefreshMapping();
            OnCleanPropertyChanged("HscEditable");
            CleanInDepth();

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This function create the right view model based on the model object.
        /// </summary>
        private void ModelTypeToViewModelType()
        {
            // This writes the backing fields directly, out of the model type, so the setters'
            // cascades and validation are skipped. The notifications are "clean" ones and do not
            // mark the editor dirty.
            HscHelper.GetViemModelType(_highSpeedCounter.Type, out _viewModelType, out _mode, out _dualType);
            OnCleanPropertyChanged("ViewModelType");
            OnCleanPropertyChanged("Mode");
            OnCleanPropertyChanged("DualType");
        }

        /// <summary>
        /// This function refresh the statement list from the configured hsc.
        /// </summary>
        private void RefreshMapping()
        {
            // The selected combination is turned into one model type. Only the child for that type
            // keeps mapped inputs, and the other child's inputs are reset.
            HscTypeEnum newType = HscHelper.ViewModelTypeToModelType(_viewModelType, _mode, _dualType);
            switch (newType)
            {
                case HscTypeEnum.None:
                    HighSpeedCounterDefaultConfiguration.ResetMapping(_hscMainTypeViewModel.DedicatedInputs);
                    HighSpeedCounterDefaultConfiguration.ResetMapping(_hscFrequencyMeterTypeViewModel.DedicatedInputs);
                    break;
                case HscTypeEnum.FrequencyMeter:
                    HighSpeedCounterDefaultConfiguration.ResetMapping(_hscMainTypeViewModel.DedicatedInputs);
                    HighSpeedCounterDefaultConfiguration.RefreshMapping(_hscFrequencyMeterTypeViewModel.DedicatedInputs, newType, _highSpeedCounter.Index);
                    break;
                default:
                    HighSpeedCounterDefaultConfiguration.RefreshMapping(_hscMainTypeViewModel.DedicatedInputs, newType, _highSpeedCounter.Index);
                    HighSpeedCounterDefaultConfiguration.ResetMapping(_hscFrequencyMeterTypeViewModel.DedicatedInputs);
                    break;
            }
        }

        /// <summary>
        /// This function apply the mapping based on the current type.
        /// </summary>
        private void ApplyMapping()
        {
            // This has the same structure as RefreshMapping, but it applies the type's mapping
            // rather than refreshing the one already there. It is used only when the view model
            // type changes.
            HscTypeEnum newType = HscHelper.ViewModelTypeToModelType(_viewModelType, _mode, _dualType);
            switch (newType)
            {
                case HscTypeEnum.None:
                    HighSpeedCounterDefaultConfiguration.ResetMapping(_hscMainTypeViewModel.DedicatedInputs);
                    HighSpeedCounterDefaultConfiguration.ResetMapping(_hscFrequencyMeterTypeViewModel.DedicatedInputs);
                    break;
                case HscTypeEnum.FrequencyMeter:
                    HighSpeedCounterDefaultConfiguration.ResetMapping(_hscMainTypeViewModel.DedicatedInputs);
                    HighSpeedCounterDefaultConfiguration.ApplyMapping(_hscFrequencyMeterTypeViewModel.DedicatedInputs, newType, _highSpeedCounter.Index);
                    break;
                default:
                    HighSpeedCounterDefaultConfiguration.ApplyMapping(_hscMainTypeViewModel.DedicatedInputs, newType, _highSpeedCounter.Index);
                    HighSpeedCounterDefaultConfiguration.ResetMapping(_hscFrequencyMeterTypeViewModel.DedicatedInputs);
                    break;
            }
        }

        /// <summary>
        /// Is Dubble Word Restriction component
        /// </summary>
        /// <returns></returns>
        public bool IsXintuQuadX1DoubleWordRestriction()
        {
            // This restriction applies only when modes are supported, and only to the QuadCodeur
            // type in Dual or ModuloLoop mode with QuadX1 selected.
            if(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsHscModes(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
            {
            if (_viewModelType == HscViewModelTypeEnum.QuadCodeur)
            {
                if (_mode == HscModeEnum.Dual || _mode == HscModeEnum.ModuloLoop)
                {
                    return _dualType == HscDualTypeEnum.QuadX1;
                }
            }
            }
            return false;
        }

        /// <summary>
        /// Validates both mode and threshold configurations
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords")]
        public void ValidatePresetAndThresholds()
        {
            ValidatePreset();
            ValidateThresholds();
        }

        #endregion

        #region Events

        /// <summary>
        /// This function is used to refresh the current model when the current prepaired view model is dirty.
        /// </summary>
        /// <param name="sender">The current event provider element.</param>
        /// <param name="e">The current model changed event argument.</param>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to Type reloads the choices. Any model change at all marks this object
            // clean, even with unsaved edits in its choices.
            if (e.PropertyName == "Type")
            {
                ModelTypeToViewModelType();
            }
            SetClean();
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// This function check subscription validity.
        /// </summary>
        /// <param name="columnName">The property to check the validity.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Mode")]
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ViewModelType":
                        // A value counts as invalid when it is missing from the offered list. This
                        // covers a model loaded with a mode or dual type that the CPU or the
                        // management level does not allow.
                        if (Array.IndexOf(_hscViewModelTypes, _viewModelType) == -1)
                        {
                            return LocalizationResources.InvalidValue;
                        }
                        break;
                   case "Mode":
                        if (Array.IndexOf(_hscModes, _mode) == -1)
                        {
                            return LocalizationResources.InvalidValue;
                        }
                        break;
                    case "DualType":
                        if (Array.IndexOf(_hscDualTypes, _dualType) == -1)
                        {
                            return LocalizationResources.InvalidValue;
                        }
                        break;
                }
                // An empty string means no error. Columns not listed are always valid.
                return string.Empty;
            }
        }
        /// <summary>
        /// This property provides a validation indicator for the corresponding High-Speed Counter view model Type.
        /// </summary>
        private String GenericError
        {
            get
            {
                // When the type is None the other choices are not relevant, so no error is
                // reported. Otherwise the messages are joined, and the result is empty only when
                // all three choices are offered.
                return _viewModelType == HscViewModelTypeEnum.None
                           ? string.Empty
                           : this["ViewModelType"] + this["Mode"] + this["DualType"];
            }
        }
        /// <summary>
        /// This property provides a global validation indicator for a High-Speed module view model.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        public string Error
        {
            get
            {
                switch (_viewModelType)
                {
                    case HscViewModelTypeEnum.None:
                        return string.Empty;
                    case HscViewModelTypeEnum.FrequencyMeter:
                        // Only the active child's errors are included. The same rule applies as in
                        // IsValid.
                        return GenericError + _hscFrequencyMeterTypeViewModel.Error;
                    default:
                        return GenericError + _hscMainTypeViewModel.Error;
                }
            }
        }
        #endregion

        #region IReleaseEvent Members

        /// <summary>
        /// Unsubscribes the evnet.
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (_highSpeedCounter != null)
            {
                _highSpeedCounter.PropertyChanged -= ModelPropertyChanged;
            }
            // The children are released unconditionally. They are always assigned in the
            // constructor.
            _hscFrequencyMeterTypeViewModel.UnsubscribeEvent();
            _hscMainTypeViewModel.UnsubscribeEvent();
        }

        #endregion
    }
}
