namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using System.ComponentModel;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
    

    /// <summary>
    /// The abtract class PlsPwmFreqGenCommonConfigurationViewModel contain all common properties and methods of PwmCommonConfigurationViewModel, PtoCommonConfigurationViewModel and FreqGenCommonConfigurationViewModel *
    /// </summary>
    public abstract class PlsPwmFreqGenCommonConfigurationViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        /// <summary>
        /// The pulse generator attached to the view model
        /// </summary>
        protected PulseGeneratorAdvancedViewModel pulseGeneratorAdvancedVm;

        /// <summary>
        /// Preset value assigned to pto/frq instructions execution
        /// </summary>
        protected string preset;

        /// <summary>
        /// TimeBase associated with preset value
        /// </summary>
        protected PtoTimeBaseEnum timeBase;

        /// <summary>
        /// Assigned Output associated to the generator
        /// </summary>
        private readonly AssignedOutput _reservedOutput;

        /// <summary>
        /// Pulse Train Output Io Provider
        /// </summary>
        private readonly PulseTrainOutputIoProvider _ptoIoProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlsPwmFreqGenCommonConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="pulseGeneratorAdvancedViewModel">
        /// The pulse generator Advanced View Model.
        /// </param>
        /// <param name="assignedOutputId">Id for the Assigned Output attached to the view*</param>
        protected PlsPwmFreqGenCommonConfigurationViewModel(PulseGeneratorAdvancedViewModel pulseGeneratorAdvancedViewModel, string assignedOutputId)
        {
            // This fails fast if no pulse train output provider is registered, since reserving
            // outputs depends on it.
            _ptoIoProvider = IoProviderManager.Instance.GetIoProvider(typeof(PulseTrainOutput)) as PulseTrainOutputIoProvider;

            if (_ptoIoProvider == null)
            {
                throw new InvalidOperationException("The ptoIoProvider can not be null");
            }

            // An empty mapping is allowed, but a non-empty mapping must contain this generator.
            if (_ptoIoProvider.AssignableIos.Any() && !_ptoIoProvider.AssignableIos.ContainsKey(pulseGeneratorAdvancedViewModel.PulseGenerator))
            {
                throw new InvalidOperationException("There is not assignable mapping for the pto provider");
            }

            // With an empty or null mapping _reservedOutput stays null.
            if (_ptoIoProvider.AssignableIos.Any() && _ptoIoProvider.AssignableIos[pulseGeneratorAdvancedViewModel.PulseGenerator] != null)
            {
                // First throws if no assignable IO has the given id.
                _reservedOutput = _ptoIoProvider.AssignableIos[pulseGeneratorAdvancedViewModel.PulseGenerator].First(io => io.Id == assignedOutputId) as AssignedOutput;
            }

            // The null test comes after the argument has already been dereferenced above, so a
            // null argument never reaches it.
            this.pulseGeneratorAdvancedVm = pulseGeneratorAdvancedViewModel;
            if (this.pulseGeneratorAdvancedVm != null)
            {
                this.pulseGeneratorAdvancedVm.PulseGenerator.PropertyChanged += this.OnPulseGeneratorObjectPropertyChanged;
                // Subclasses react to their own property changes through
                // OnViewModelPropertyChanged; it is removed again in UnsubscribeEvent.
                this.PropertyChanged += this.OnViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// Gets the assigned output associated to the generator.
        /// </summary>
        /// <value>
        /// The reserved output.
        /// </value>
        public AssignedOutput ReservedOutput
        {
            get { return this._reservedOutput; }
        }

        /// <summary>
        /// Gets a value indicating whether IoMapping is valid.
        /// </summary>
        /// <value><c>true</c>.</value>
        internal bool IsIoMappingValid
        {
            // The mapping is valid when the output is not reserved, or when it is reserved but
            // still available.
            get { return this._reservedOutput == null || !this._reservedOutput.IsReserved || this._reservedOutput.IsAvailable; }
        }
        
        /// <summary>
        /// Gets or sets the preset associated to the pto/frq instruction
        /// </summary>
        /// <value>
        /// The preset.*
        /// </value>
        public string Preset
        {
            get
            {
                return this.preset;
            }

            set
            {
                this.preset = value;
                this.OnPropertyChanged("Preset");
            }
        }

        /// <summary>
        /// Gets or sets the timeBase associated to the pto/frq instruction
        /// </summary>
        /// <value>
        /// The timeBase.*
        /// </value>
        public PtoTimeBaseEnum TimeBase
        {
            get 
            {
                 return this.timeBase;
            }

            set
            {
                this.timeBase = value;
                // The validity of Preset depends on the time base, so Preset is re-announced along
                // with TimeBase.
                this.OnPropertyChanged("Preset");
                this.OnPropertyChanged("TimeBase");
            }
        }

        #region EventsForViewCode
        /// <summary>
        /// Handler of <see cref="System.ComponentModel.PropertyChangedEventHandler"/> for <see cref="_reservedOutputs.Output.Usages"/>
        /// </summary>
        /// <param name="sender">Detect how the IO is used</param>
        /// <param name="e">Information about PropertyChanged event</param>
        private void HandlerIoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var io = sender as BasePlcObject;
            if (io == null)
            {
                return;
            }

            if (e.PropertyName == "Usages")
            {
                this.OnCleanPropertyChanged("IsEditable");
            }
        }
        #endregion

        #region Methods + IReleaseEvents
        /// <summary>
        /// Releases _reservedOutput, it is not in dispose method because ViewModel needs of its _reservedOutput, even when dispose called
        /// </summary>
        internal virtual void Reset()
        {
            if (this._reservedOutput != null)
            {
                // Passing false releases the reservation; UpdateIoMapping passes true to take it.
                this._ptoIoProvider.ManageAssignedAndSharedIoReservation(this._reservedOutput, false);
            }
        }

        /// <summary>
        /// Initializes all view model properties with given pulseGenerator as a source.
        /// Sets the view model state to clean.
        /// </summary>
        internal virtual void InitializeViewModel()
        {
            // The fields are set directly, so no change notifications are raised and the dirty
            // state is left unchanged.
            this.preset = this.pulseGeneratorAdvancedVm.PulseGenerator.Preset.ToString(CultureInfo.InvariantCulture);
            this.timeBase = this.pulseGeneratorAdvancedVm.PulseGenerator.TimeBase;
        }

        /// <summary>
        /// Updates _reservedOutput for mapping
        /// </summary>
        internal void UpdateIoMapping()
        {
            if (this._reservedOutput != null)
            {
                this._ptoIoProvider.ManageAssignedAndSharedIoReservation(this._reservedOutput, true);
            }
        }

        /// <summary>
        /// Releases event
        /// </summary>
        public void UnsubscribeEvent()
        {
            // This assumes pulseGeneratorAdvancedVm is not null.
            if (pulseGeneratorAdvancedVm.PulseGenerator != null)
            {
                pulseGeneratorAdvancedVm.PulseGenerator.PropertyChanged -= OnPulseGeneratorObjectPropertyChanged;
            }
            
            PropertyChanged -= OnViewModelPropertyChanged;

            if (this._reservedOutput != null)
            {
                BasePlcObject ioObject = this._reservedOutput.GetDiscretIo();
                if (ioObject != null)
                {
                    ioObject.PropertyChanged -= this.HandlerIoPropertyChanged;
                }
            }
        }
        #endregion

        #region PropertyChanged

        #region abstract methods
        /// <summary>
        /// Handle the usecase when the pulse generator has changed
        /// </summary>
        /// <param name="sender">The base plc object that raise the event.</param>
        /// <param name="e">Event arg containing information about the property that is changed.</param>
        protected abstract void OnPulseGeneratorObjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e);

        /// <summary>
        /// Handle the usecase when the view model has changed
        /// </summary>
        /// <param name="sender">The sender object that raise the event.</param>
        /// <param name="e">Event arg containing information about the property that is changed.</param>
        protected abstract void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e);
        #endregion

        #endregion

        #region DataError
        /// <summary>
        /// Gets whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public virtual bool IsValid
        {
            get
            {
                return string.IsNullOrEmpty(this.Error);
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <value>The error.</value>
        public virtual string Error
        {
            get { return this["ReservedOutput"]; }
        }

        /// <summary>
        /// Return the concern property error message
        /// </summary>
        /// <param name="columnName">columnName to test for error</param>
        /// <returns>The concern property error message</returns>
        public virtual string this[string columnName]
        {
            get
            {
                if (columnName == "ReservedOutput" && this._reservedOutput != null && !this._reservedOutput.IsAvailable)
                {
                    BasePlcObject ioObject = this._reservedOutput.GetDiscretIo();
                    if (ioObject == null)
                    {
                        return string.Empty;
                    }

                    // The description of this output's own usage is excluded, so only other users
                    // are listed. If usages ends up empty, the First call in the else branch
                    // throws.
                    List<string> usages = ioObject.Usages.Except(new List<string>() { this._reservedOutput.UsageDescription }).ToList();

                    // With two or more other users they are joined as "a, b"; with exactly one,
                    // that user is named.
                    if (usages.Count > 1)
                    {
                        return string.Format(LocalizationResources.OutputAlreadyUsedBy, this._reservedOutput.Address, string.Join(", ", usages));
                    }
                    else
                    {
                        return string.Format(LocalizationResources.OutputAlreadyUsedBy, this._reservedOutput.Address, usages.First());
                    }
                }

                return string.Empty;
            }
        }
        #endregion

        #region Dirty
        /// <summary>
        /// Gets a value indicating whether the view model is deep dirty.
        /// Deep dirty means that an object contained in this view model is dirty.
        /// </summary>
        /// <value><c>true</c> if the instance is Deep dirty;otherwise, <c>false</c>.</value>
        public bool DeepDirty
        {
            get
            {
                return this.Dirty;
            }
        }

        #region Save/Clean
        /// <summary>
        /// Save the view model
        /// </summary>
        public virtual void SaveCurrentViewModel()
        {
            pulseGeneratorAdvancedVm.PulseGenerator.TimeBase = timeBase;
            // ushort.Parse throws on text that is empty, non-numeric or outside 0 to 65535, so
            // Preset must be valid before saving.
            this.pulseGeneratorAdvancedVm.PulseGenerator.Preset = ushort.Parse(preset, NumberStyles.Integer);
            this.SetClean();
        }

        /// <summary>
        /// Restore the view model
        /// </summary>
        public virtual void CleanCurrentViewModel()
        {
            // TimeBase is set before Preset because the TimeBase setter also raises Preset;
            // restoring Preset last leaves it matching the restored time base.
            this.TimeBase = this.pulseGeneratorAdvancedVm.PulseGenerator.TimeBase;
            this.Preset = this.pulseGeneratorAdvancedVm.PulseGenerator.Preset.ToString(CultureInfo.InvariantCulture);
            this.SetClean();
        }
        #endregion
        #endregion
    }
}
