/*
 * Edits one pulse train output's type and address, and hands the per-type settings to up to four
 * sub view models (PTO, PLS, PWM and frequency generator). The constructor builds the list of
 * allowed types from the technical configuration limits and the output's global index, and creates
 * sub view models only for those types. InitializeViewModel then loads the address and type from
 * the model and initializes each sub view model. Changing Type resets the old type's sub view
 * model, recomputes the address and refreshes the new type's I/O mapping. SaveCurrentViewModel
 * writes back only when IsValid holds, CleanCurrentViewModel reloads from the model, and DeepDirty
 * combines the dirty state of this view model and every sub view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Through IDataErrorInfo it reports the Error of the current type's sub view model, plus a
    /// Type error when PTO is chosen while PtoAvailability is not Available.
    /// </summary>
    public class PulseGeneratorAdvancedViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        /// <summary>
        /// The edited model. Its PropertyChanged is subscribed in the constructor and detached
        /// again in UnsubscribeEvent.
        /// </summary>
        private PulseTrainOutput _pulseGenerator;

        /// <summary>
        /// Each sub view model stays null unless its type is in _ptoTypes, so every use outside the
        /// per-type switches checks for null first.
        /// </summary>
        private PtoConfigurationViewModel _ptoConfigurationViewModel;
        private PwmConfigurationViewModel _pwmConfigurationViewModel;
        private PlsConfigurationViewModel _plsConfigurationViewModel;
        private FrequencyGeneratorConfigurationViewModel _frequencyGeneratorConfigurationViewModel;

        private string _address;
        /// <summary>
        /// Fixed at construction. It always starts with Non, followed by whichever of PLS, PWM, PTO
        /// and FreqGen the index allows.
        /// </summary>
        private readonly PtoTypeEnum[] _ptoTypes;
        /// <summary>
        /// InitializeViewModel writes this field directly, which skips the setter's reset, address
        /// update and notification.
        /// </summary>
        private PtoTypeEnum _type;
        private PtoAvailability _ptoAvailability;

        #region Constructor
        public PulseGeneratorAdvancedViewModel(PulseTrainOutput pulseTrainOutput,
            TechnicalConfiguration technicalConfiguration)
        {
            //init fields and properties
            _pulseGenerator = pulseTrainOutput;
            _pulseGenerator.PropertyChanged += HandlerPulseGeneratorObjectPropertyChanged;
            _ptoAvailability = PtoAvailability.Available;
            // Re-raises DeepDirty for every other property change of this view model, so bindings
            // on DeepDirty stay current.
            PropertyChanged += HandlerViewModelPropertyChanged;
            
            // calculate Multi-type or single type of PTO
            // get model number to calculate number 
            int plsPwmMax = technicalConfiguration.PlsPwmMax;
            int ptoMax = technicalConfiguration.PtoMax;
            int freqGenMax = technicalConfiguration.FreqGenMax;

            // PtoTypeEnum.Non : always set
            List<PtoTypeEnum> ptoTypeList = new List<PtoTypeEnum> {PtoTypeEnum.Non};
            // Each limit is an exclusive upper bound on GlobalIndex. Example: PlsPwmMax 2, PtoMax
            // 4, FreqGenMax 0 and index 3 give {Non, PTO}, while index 1 gives {Non, PLS, PWM,
            // PTO}.
            if (pulseTrainOutput.GlobalIndex < plsPwmMax)
            {
                // plsPwmMax, added PtoTypeEnum.PLS, added PtoTypeEnum.PWM
                ptoTypeList.AddRange(
                    new List<PtoTypeEnum> {PtoTypeEnum.PLS, PtoTypeEnum.PWM});
            }
            if (pulseTrainOutput.GlobalIndex < ptoMax)
            {
                // ptoMax, added PtoTypeEnum.PTO
                ptoTypeList.Add(PtoTypeEnum.PTO);
            }
            if (pulseTrainOutput.GlobalIndex < freqGenMax)
            {
                // freqGenMax, added PtoTypeEnum.FREQGEN
                ptoTypeList.Add(PtoTypeEnum.FreqGen);
            }

            // The order Non, PLS, PWM, PTO, FreqGen is kept, and this array is exposed unchanged
            // through PtoTypes.
            _ptoTypes = ptoTypeList.ToArray();
            
            if (null != _pulseGenerator)
            {
                // init ViewModel from the edited PTO (create the sub Vm)
                if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PTO))
                {
                    // Each sub view model gets this parent, so it can read Type and the model
                    // through it.
                    _ptoConfigurationViewModel = new PtoConfigurationViewModel(this);
                    // Only the PTO sub view model's notifications are forwarded, through
                    // HandlerPtoConfigurationViewModelPropertyChanged.
                    _ptoConfigurationViewModel.PropertyChanged += HandlerPtoConfigurationViewModelPropertyChanged;
                }
                if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PLS))
                {
                    _plsConfigurationViewModel = new PlsConfigurationViewModel(this);
                }
                if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PWM))
                {
                    _pwmConfigurationViewModel = new PwmConfigurationViewModel(this);
                }
                if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.FreqGen))
                {
                    _frequencyGeneratorConfigurationViewModel = new FrequencyGeneratorConfigurationViewModel(this);
                }
            }
        }

        #endregion

        #region Properties

        public PulseTrainOutput PulseGenerator
        {
            get { return _pulseGenerator; }
            set
            {
                // Replaces the reference and notifies, and nothing else; the PropertyChanged
                // subscription made in the constructor is left as it is.
                _pulseGenerator = value;
                OnPropertyChanged("PulseGenerator");
            }
        }

        public PtoConfigurationViewModel PtoViewModel
        {
            get { return _ptoConfigurationViewModel; }
            set
            {
                _ptoConfigurationViewModel = value;
                OnPropertyChanged("PtoViewModel");
            }
        }

        public PwmConfigurationViewModel PwmViewModel
        {
            get { return _pwmConfigurationViewModel; }
            set
            {
                _pwmConfigurationViewModel = value;
                OnPropertyChanged("PwmViewModel");
            }
        }

        public PlsConfigurationViewModel PlsViewModel
        {
            get { return _plsConfigurationViewModel; }
            set
            {
                _plsConfigurationViewModel = value;
                OnPropertyChanged("PlsViewModel");
            }
        }

        public FrequencyGeneratorConfigurationViewModel FrequencyGeneratorViewModel
        {
            get { return _frequencyGeneratorConfigurationViewModel; }
            set
            {
                // Assignment only takes effect when a frequency generator view model already
                // exists. If the constructor did not create one, the new value is ignored.
                if (null != _frequencyGeneratorConfigurationViewModel)
                {
                    _frequencyGeneratorConfigurationViewModel = value;
                    OnPropertyChanged("FrequencyGeneratorViewModel");
                }
            }
        }

        public PtoTypeEnum[] PtoTypes
        {
            get { return _ptoTypes; }
        }

        /// <summary>
        /// The order matters. The old type's sub view model is reset while _type still holds the
        /// old value, then UpdateAddress and UpdateIoMapping read the new value.
        /// </summary>
        public PtoTypeEnum Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    // Reset is called without a null check, so the old type's sub view model must
                    // exist. Non does nothing.
                    ResetRelatedSubModel(_type);
                    _type = value;
                    UpdateAddress();
                    UpdateIoMapping();
                    OnPropertyChanged("Type");
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                // An equal value raises no notification, so DeepDirty is not re-raised either.
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// Read from the global application context on every get. It is re-raised by name when the
        /// PTO sub view model reports an OutputMode change.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return SoMachineBasicContext.Instance.ApplicationContext.CanEditConfiguration;
            }
        }

        /// <summary>
        /// Defers to the current type's sub view model. Non and any other value count as valid, and
        /// the sub view model for PLS, PWM, PTO or FreqGen must exist.
        /// </summary>
        private bool IsIoMappingValid
        {
            get
            {
                switch (Type)
                {
                    case PtoTypeEnum.PLS:
                        return PlsViewModel.IsIoMappingValid;
                    case PtoTypeEnum.PWM:
                        return PwmViewModel.IsIoMappingValid;
                    case PtoTypeEnum.PTO:
                        return PtoViewModel.IsIoMappingValid;
                    case PtoTypeEnum.FreqGen:
                        return FrequencyGeneratorViewModel.IsIoMappingValid;
                    default:
                        return true;
                }
            }
        }

        public bool IsPtoAvailable
        {
            get
            {
                return _ptoAvailability == PtoAvailability.Available;
            }
        }

        /// <summary>
        /// Both this property and the derived IsPtoAvailable are raised through
        /// OnCleanPropertyChanged rather than OnPropertyChanged.
        /// </summary>
        public PtoAvailability PtoAvailability
        {
            get
            {
                return _ptoAvailability;
            }
            set
            {
                if (_ptoAvailability != value)
                {
                    _ptoAvailability = value;
                    this.OnCleanPropertyChanged("PtoAvailability");
                    this.OnCleanPropertyChanged("IsPtoAvailable");
                }
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Copies the model's values into the fields, skipping the Type and Address setters, so
        /// loading neither resets a sub view model nor recomputes the address. It then initializes
        /// each existing sub view model and refreshes the I/O mapping for the loaded type.
        /// </summary>
        internal void InitializeViewModel()
        {
            // Data properties
            _address = _pulseGenerator.Address;
            _type = _pulseGenerator.Type;

            // Model properties
            if (null != _ptoConfigurationViewModel)
            {
                _ptoConfigurationViewModel.InitializeViewModel();
            }
            if (null != _plsConfigurationViewModel)
            {
                _plsConfigurationViewModel.InitializeViewModel();
            }
            if (null != _pwmConfigurationViewModel)
            {
                _pwmConfigurationViewModel.InitializeViewModel();
            }
            if (null != _frequencyGeneratorConfigurationViewModel)
            {
                _frequencyGeneratorConfigurationViewModel.InitializeViewModel();
            }

            UpdateIoMapping();
        }

        /// <summary>
        /// Builds a clone carrying the current editing state and leaves the model untouched. It
        /// throws InvalidOperationException when Clone does not yield a PulseTrainOutput.
        /// </summary>
        internal PulseTrainOutput VirtualizeCurrentPulseGenerator()
        {
            PulseTrainOutput virtualPulseGenerator =
                PulseGenerator.Clone() as PulseTrainOutput;

            if (null != virtualPulseGenerator)
            {
                virtualPulseGenerator.Type = Type;
                virtualPulseGenerator.Address = Address;

                // get mapping
                if (Type == PtoTypeEnum.PTO)
                {
                    // Only the PTO type copies the reserved output and input addresses from the
                    // PTO sub view model into the clone; other types keep the cloned values.
                    virtualPulseGenerator.PtoObject.OutputModeFirstOutput = PtoViewModel.FirstReservedOutput.Address;
                    virtualPulseGenerator.PtoObject.OutputModeSecondOutput = PtoViewModel.SecondReservedOutput.Address;

                    // An input is enabled only when it is reserved and its address does not
                    // contain "NotUsed". Example: a reserved RefInput whose address contains
                    // "NotUsed" gives RefInputEnable false, yet RefInput still receives that
                    // address.
                    virtualPulseGenerator.PtoObject.RefInputEnable = PtoViewModel.RefInput.IsReserved && !PtoViewModel.RefInput.Address.Contains("NotUsed");
                    virtualPulseGenerator.PtoObject.RefInput = PtoViewModel.RefInput.Address;
                    virtualPulseGenerator.PtoObject.ZPhaseInputEnable = PtoViewModel.ZPhaseInput.IsReserved && !PtoViewModel.ZPhaseInput.Address.Contains("NotUsed");
                    virtualPulseGenerator.PtoObject.ZPhaseInput = PtoViewModel.ZPhaseInput.Address;
                    virtualPulseGenerator.PtoObject.ProbeInputEnable = PtoViewModel.ProbeInput.IsReserved && !PtoViewModel.ProbeInput.Address.Contains("NotUsed");
                    virtualPulseGenerator.PtoObject.ProbeInput = PtoViewModel.ProbeInput.Address;
                }
                return virtualPulseGenerator;
            }
            throw new InvalidOperationException("VirtualizeCurrentPulseGenerator error");
        }

        #endregion      

        #region Private methods
        /// <summary>
        /// A single concrete type gives one address, for example PWM with index 2 gives "%PWM2".
        /// Non falls through to the multi-type rules, which list every allowed type: {Non, PLS,
        /// PWM, PTO} with index 1 gives "%PLS1/%PWM1/%PTO1".
        /// </summary>
        private void UpdateAddress()
        {
            // mono-type
            switch (Type)
            {
                case PtoTypeEnum.PLS:
                    Address = "%PLS" + _pulseGenerator.GlobalIndex;
                    return;
                case PtoTypeEnum.PWM:
                    Address = "%PWM" + _pulseGenerator.GlobalIndex;
                    return;
                case PtoTypeEnum.PTO:
                    Address = "%PTO" + _pulseGenerator.GlobalIndex;
                    return;
                case PtoTypeEnum.FreqGen:
                    Address = "%FREQGEN" + _pulseGenerator.GlobalIndex;
                    return;
            }

            // multi-types
            if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PTO) &&
                Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PLS) &&
                Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PWM) &&
                Array.Exists(_ptoTypes, t => t == PtoTypeEnum.FreqGen))
            {
                // The broadest combination is tested first, so a full set does not stop at the
                // three-type branch.
                Address = string.Format("%PLS{0}/%PWM{0}/%PTO{0}/%FREQGEN{0}",
                                        _pulseGenerator.GlobalIndex);
            }
            else if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PTO) &&
                     Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PLS) &&
                     Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PWM))
            {
                // normal case
                Address = string.Format("%PLS{0}/%PWM{0}/%PTO{0}",
                                        _pulseGenerator.GlobalIndex);
            }
            else if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PTO) &&
                     Array.Exists(_ptoTypes, t => t == PtoTypeEnum.FreqGen))
            {
                // Example: {Non, PTO, FreqGen} with index 0 gives "%PTO0/%FREQGEN0".
                Address = string.Format("%PTO{0}/%FREQGEN{0}",
                                        _pulseGenerator.GlobalIndex);
            }
            else if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PTO))
            {
                Address = "%PTO" + _pulseGenerator.GlobalIndex;
            }
            else if (Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PLS) &&
                     Array.Exists(_ptoTypes, t => t == PtoTypeEnum.PWM))
            {
                // When no branch matches, for example {Non} alone or {Non, FreqGen}, Address keeps
                // its previous value.
                Address = string.Format("%PLS{0}/%PWM{0}", _pulseGenerator.GlobalIndex);
            }
        }

        /// <summary>
        /// Forwards to the current type's sub view model when it exists. For Non, or when that sub
        /// view model is missing, nothing happens.
        /// </summary>
        private void UpdateIoMapping()
        {
            switch (Type)
            {
                case PtoTypeEnum.PLS:
                    if (null != PlsViewModel)
                    {
                        PlsViewModel.UpdateIoMapping();
                        return;
                    }
                    break;
                case PtoTypeEnum.PWM:
                    if (null != PwmViewModel)
                    {
                        PwmViewModel.UpdateIoMapping();
                        return;
                    }
                    break;

                case PtoTypeEnum.PTO:
                    if (null != PtoViewModel)
                    {
                        PtoViewModel.UpdateIoMapping();
                        return;
                    }
                    break;

                case PtoTypeEnum.FreqGen:
                    if (null != FrequencyGeneratorViewModel)
                    {
                        FrequencyGeneratorViewModel.UpdateIoMapping();
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Receives the type being left. Unlike UpdateIoMapping, there is no null check here.
        /// </summary>
        private void ResetRelatedSubModel(PtoTypeEnum type)
        {
            switch (type)
            {
                case PtoTypeEnum.PLS:
                    PlsViewModel.Reset();
                    break;
                case PtoTypeEnum.PWM:
                    PwmViewModel.Reset();
                    break;
                case PtoTypeEnum.PTO:
                    PtoViewModel.Reset();
                    break;
                case PtoTypeEnum.FreqGen:
                    FrequencyGeneratorViewModel.Reset();
                    break;
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Copies model changes into this view model through the setters. A Type change therefore
        /// also resets the old sub view model and recomputes Address from the type rule. Everything
        /// is then marked clean, because the view model now mirrors the model.
        /// </summary>
        private void HandlerPulseGeneratorObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Address")
            {
                Address = _pulseGenerator.Address;
            }
            if (e.PropertyName == "Type")
            {
                Type = _pulseGenerator.Type;
            }

            SetDeepClean();
        }

        private void HandlerViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Excluding Dirty and DeepDirty stops this handler from calling itself again without
            // end when it raises DeepDirty.
            if ((e.PropertyName != "Dirty")
                && (e.PropertyName != "DeepDirty"))
            {
                OnPropertyChanged("DeepDirty");
            }
        }

        private void HandlerPtoConfigurationViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An OutputMode change in the PTO sub view model is raised on this view model as well,
            // together with IsEditable.
            if (e.PropertyName == "OutputMode")
            {
                this.OnCleanPropertyChanged("IsEditable");
                this.OnCleanPropertyChanged("OutputMode");
            }
            else if (e.PropertyName == "IsEditable")
            {
                // Raising Error makes bindings query the error text again.
                this.OnCleanPropertyChanged("Error");
            }
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// True when this view model is Dirty or any existing sub view model reports DeepDirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return (Dirty ||
                        ((null != _plsConfigurationViewModel) && _plsConfigurationViewModel.DeepDirty) ||
                        ((null != _ptoConfigurationViewModel) && _ptoConfigurationViewModel.DeepDirty) ||
                        ((null != _pwmConfigurationViewModel) && _pwmConfigurationViewModel.DeepDirty) ||
                        ((null != _frequencyGeneratorConfigurationViewModel) && _frequencyGeneratorConfigurationViewModel.DeepDirty));
            }
        }

        /// <summary>
        /// Returns without writing anything when the model is null or IsValid fails. Otherwise it
        /// writes Type and Address, saves the sub view model of the chosen type and cleans the
        /// others. Finally it asks the I/O provider to update usage.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (_pulseGenerator == null || !IsValid) return;

            if (IsValid)
            {
                _pulseGenerator.Type = Type;
                _pulseGenerator.Address = Address;

                switch (Type)
                {
                    case PtoTypeEnum.PLS:
                        if (_ptoConfigurationViewModel != null)
                        {
                            // For every type except PTO, the PTO sub view model is saved right
                            // after Reset, not cleaned. What gets stored is its state after Reset,
                            // not the earlier edits.
                            _ptoConfigurationViewModel.Reset();
                            _ptoConfigurationViewModel.SaveCurrentViewModel();
                        }
                        if (_pwmConfigurationViewModel != null)
                        {
                            _pwmConfigurationViewModel.CleanCurrentViewModel();
                        }
                        if (_plsConfigurationViewModel != null)
                        {
                            _plsConfigurationViewModel.SaveCurrentViewModel();
                        }
                        if (_frequencyGeneratorConfigurationViewModel != null)
                        {
                            _frequencyGeneratorConfigurationViewModel.CleanCurrentViewModel();
                        }
                        break;
                    case PtoTypeEnum.PTO:
                        if (_ptoConfigurationViewModel != null)
                        {
                            _ptoConfigurationViewModel.SaveCurrentViewModel();
                        }
                        if (_pwmConfigurationViewModel != null)
                        {
                            _pwmConfigurationViewModel.CleanCurrentViewModel();
                        }
                        if (_plsConfigurationViewModel != null)
                        {
                            _plsConfigurationViewModel.CleanCurrentViewModel();
                        }
                        if (_frequencyGeneratorConfigurationViewModel != null)
                        {
                            _frequencyGeneratorConfigurationViewModel.CleanCurrentViewModel();
                        }
                        break;
                    case PtoTypeEnum.PWM:
                        if (_ptoConfigurationViewModel != null)
                        {
                            _ptoConfigurationViewModel.Reset();
                            _ptoConfigurationViewModel.SaveCurrentViewModel();
                        }
                        if (_pwmConfigurationViewModel != null)
                        {
                            _pwmConfigurationViewModel.SaveCurrentViewModel();
                        }
                        if (_plsConfigurationViewModel != null)
                        {
                            _plsConfigurationViewModel.CleanCurrentViewModel();
                        }
                        if (_frequencyGeneratorConfigurationViewModel != null)
                        {
                            _frequencyGeneratorConfigurationViewModel.CleanCurrentViewModel();
                        }
                        break;
                    case PtoTypeEnum.FreqGen:
                        if (_ptoConfigurationViewModel != null)
                        {
                            _ptoConfigurationViewModel.Reset();
                            _ptoConfigurationViewModel.SaveCurrentViewModel();
                        }
                        if (_pwmConfigurationViewModel != null)
                        {
                            _pwmConfigurationViewModel.CleanCurrentViewModel();
                        }
                        if (_plsConfigurationViewModel != null)
                        {
                            _plsConfigurationViewModel.CleanCurrentViewModel();
                        }
                        if (_frequencyGeneratorConfigurationViewModel != null)
                        {
                            _frequencyGeneratorConfigurationViewModel.SaveCurrentViewModel();
                        }
                        break;
                    default:
                        if (_ptoConfigurationViewModel != null)
                        {
                            _ptoConfigurationViewModel.Reset();
                            _ptoConfigurationViewModel.SaveCurrentViewModel();
                        }
                        if (_pwmConfigurationViewModel != null)
                        {
                            _pwmConfigurationViewModel.CleanCurrentViewModel();
                        }
                        if (_plsConfigurationViewModel != null)
                        {
                            _plsConfigurationViewModel.CleanCurrentViewModel();
                        }
                        if (_frequencyGeneratorConfigurationViewModel != null)
                        {
                            _frequencyGeneratorConfigurationViewModel.CleanCurrentViewModel();
                        }
                        break;
                }
            }

            // The provider is looked up by the PulseTrainOutput type, and usage is only updated
            // when one is registered.
            IIoProvider ioProvider = IoProviderManager.Instance.GetIoProvider(typeof(PulseTrainOutput));
            if (ioProvider != null)
            {
                ioProvider.UpdateIoUsage();
            }
        }

        /// <summary>
        /// Reloads Address, then Type, through the setters. When the type differs, the Type setter
        /// resets the old sub view model and recomputes Address. Example: model PLS with index 0
        /// while editing PTO resets the PTO sub view model, and Address becomes "%PLS0".
        /// </summary>
        public void CleanCurrentViewModel()
        {
            Address = _pulseGenerator.Address;
            Type = _pulseGenerator.Type;

            // Model properties
            if (_ptoConfigurationViewModel != null)
            {
                _ptoConfigurationViewModel.CleanCurrentViewModel();
            }
            if (_pwmConfigurationViewModel != null)
            {
                _pwmConfigurationViewModel.CleanCurrentViewModel();
            }
            if (_plsConfigurationViewModel != null)
            {
                _plsConfigurationViewModel.CleanCurrentViewModel();
            }
            if (_frequencyGeneratorConfigurationViewModel != null)
            {
                _frequencyGeneratorConfigurationViewModel.CleanCurrentViewModel();
            }
            // Runs last, after the setters above, so their notifications do not leave this view
            // model dirty.
            SetClean();
        }

        public bool IsValid
        {
            get
            {
                List<string> message = new List<string>();
                // Both checks must pass. The helper's messages are discarded, and IsIoMappingValid
                // judges only the current type.
                return (MappingValidationHelper.IsValidPulseTrainOutput(this, out message) && IsIoMappingValid);
            }
        }

        /// <summary>
        /// Clears the dirty flag of this view model and of each existing sub view model, so
        /// DeepDirty turns false.
        /// </summary>
        public void SetDeepClean()
        {
            SetClean();
            if (_ptoConfigurationViewModel != null)
            {
                _ptoConfigurationViewModel.SetClean();
            }
            if (_pwmConfigurationViewModel != null)
            {
                _pwmConfigurationViewModel.SetClean();
            }
            if (_plsConfigurationViewModel != null)
            {
                _plsConfigurationViewModel.SetClean();
            }
            if (_frequencyGeneratorConfigurationViewModel != null)
            {
                _frequencyGeneratorConfigurationViewModel.SetClean();
            }
        }

        #endregion

        #region Implementation of IDataErrorInfo member

        /// <summary>
        /// Returns the current type's sub view model error. It is empty for Non or when that sub
        /// view model is missing.
        /// </summary>
        public string Error
        {
            get
            {
                if (Type == PtoTypeEnum.PTO)
                {
                    if (_ptoConfigurationViewModel == null)
                        return string.Empty;
                    else return _ptoConfigurationViewModel.Error;
                }
                else if (Type == PtoTypeEnum.PLS)
                {
                    if (_plsConfigurationViewModel == null)
                        return string.Empty;
                    else return _plsConfigurationViewModel.Error;

                }
                else if (Type == PtoTypeEnum.PWM)
                {
                    if (_pwmConfigurationViewModel == null)
                        return string.Empty;
                    else return _pwmConfigurationViewModel.Error;
                }
                else if (Type == PtoTypeEnum.FreqGen)
                {
                    if (_frequencyGeneratorConfigurationViewModel == null)
                        return string.Empty;
                    else return _frequencyGeneratorConfigurationViewModel.Error;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Only the Type column is checked. It returns the localized incompatibility message when
        /// PTO is chosen while PtoAvailability is not Available; every other case gives an empty
        /// string.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Type":
                        if (Type == PtoTypeEnum.PTO &&
                            PtoAvailability != PtoAvailability.Available)
                        {
                            return LocalizationResources.PtoUseAndFunctionalLevelIncompatible;
                        }
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Detaches every handler the constructor attached, then lets each existing sub view model
        /// detach its own. Afterwards the model's events no longer reach this view model.
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (null != _pulseGenerator)
                _pulseGenerator.PropertyChanged -= HandlerPulseGeneratorObjectPropertyChanged;

            PropertyChanged -= HandlerViewModelPropertyChanged;

            if (null != _ptoConfigurationViewModel)
            {
                _ptoConfigurationViewModel.PropertyChanged -= HandlerPtoConfigurationViewModelPropertyChanged;
                _ptoConfigurationViewModel.UnsubscribeEvent();
            }
            if (null != _pwmConfigurationViewModel)
                _pwmConfigurationViewModel.UnsubscribeEvent();
            if (null != _plsConfigurationViewModel)
                _plsConfigurationViewModel.UnsubscribeEvent();
            if (null != _frequencyGeneratorConfigurationViewModel)
                _frequencyGeneratorConfigurationViewModel.UnsubscribeEvent();
        }

        #endregion
    }
}
