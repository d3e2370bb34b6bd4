namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using Business.Resources;
    using Controllers.Common;
    using Entities;
    using Entities.PLCObjects;
    using Entities.PLCObjects.DeviceEntities;
    using Entities.Program;
    using Microsoft.Practices.ServiceLocation;
    using ModuleEditor.ViewModels;
    using Entities.PLCObjects.IOObjects;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

    /// <summary>
    /// View model for the Cpu behavior management.
    /// </summary>
    public class CpuBehaviorViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel
    {
        /// <summary>
        /// The management level service.
        /// </summary>
        private readonly IManagementLevelService _managementLevelService;

        /// <summary>
        /// The CPU behavior configuration instance.
        /// </summary>
        private readonly CpuBehaviorConfiguration _behaviorConfiguration;

        /// <summary>
        /// Gets the current project instance.
        /// </summary>
        public ProjectDescriptor CurrentProject
        {
            get
            {
                return SoMachineBasicContext.Instance.CurrentProject;
            }
        }

        /// <summary>
        /// Gets the management level list.
        /// </summary>
        private readonly Array _managementLevels;

        /// <summary>
        /// Gets the list with management level sort by descending.
        /// </summary>
        public Array ManagementLevels
        {
            get
            {
                return _managementLevels;
            }
        }

        /// <summary>
        /// Backing field of management level Selected.
        /// </summary>
        private ManagementLevel _managementLevelSelected;

        /// <summary>
        /// Gets or sets the management level selected.
        /// </summary>
        public ManagementLevel ManagementLevelSelected
        {
            get
            {
                return _managementLevelSelected;
            }

            set
            {
                // Enum comparison; re-selecting the current level raises nothing.
                if (_managementLevelSelected != value)
                {
                    _managementLevelSelected = value;
                    OnPropertyChanged("ManagementLevelSelected");

                    // These dependent properties derive from the selection or the project. They
                    // are raised through the clean path so they do not mark the view model dirty
                    // on their own.
                    OnCleanPropertyChanged("ManagementLevelDescriptionSelected");
                    OnCleanPropertyChanged("ManagementLevelChanging");
                    OnCleanPropertyChanged("SupportsStringEndChars");
                }
            }
        }

        /// <summary>
        /// Gets the description of the current selected management level.
        /// </summary>
        public string ManagementLevelDescriptionSelected
        {
            get
            {
                // This is recomputed on each read, so it needs the service resolved in the
                // constructor.
                return _managementLevelService.GetManagementLevelDescription(_managementLevelSelected);
            }
        }

        /// <summary>
        /// Gets the available starting modes.
        /// </summary>
        private Array _startingModesAvailable;
        public Array StartingModesAvailable
        {
            get
            {
                return _startingModesAvailable;
            }
        }

        /// <summary>
        /// Backing field of Starting mode.
        /// </summary>
        private StartingModes _startingMode;

        /// <summary>
        /// Gets or sets the current Starting mode.
        /// </summary>
        public StartingModes StartingMode
        {
            get
            {
                return _startingMode;
            }

            set
            {
                if (_startingMode != value)
                {
                    _startingMode = value;
                    OnPropertyChanged("StartingMode");
                }
            }
        }

        /// <summary>
        /// Backing field of Run/Stop address.
        /// </summary>
        private string _runStopAddress;

        /// <summary>
        /// Gets or sets the Run and Stop address.
        /// </summary>
        public string RunStopAddress
        {
            get
            {
                return _runStopAddress;
            }

            set
            {
                if (_runStopAddress != value)
                {
                    _runStopAddress = value;
                    OnPropertyChanged("RunStopAddress");
                }
            }
        }

        /// <summary>
        /// Backing field of Automatically save variables in RAM retain zone in application code and data zone 
        /// of non-volatile memory from RUNNING to STOPPED state.
        /// </summary>
        private bool _autoSaveRamOnEeprom;

        /// <summary>
        /// Gets or sets the Automatically save variables in RAM retain zone command.
        /// </summary>
        public bool AutoSaveRamOnEeprom
        {
            get
            {
                return _autoSaveRamOnEeprom;
            }

            set
            {
                if (_autoSaveRamOnEeprom != value)
                {
                    _autoSaveRamOnEeprom = value;
                    OnPropertyChanged("AutoSaveRamOnEeprom");
                }
            }
        }

        /// <summary>
        /// Backing field of the watchdog period.
        /// </summary>
        private int _watchdogPeriod;

        /// <summary>
        /// Gets or sets the watchdog period.
        /// </summary>
        public int WatchdogPeriod
        {
            get
            {
                return _watchdogPeriod;
            }

            set
            {
                if (_watchdogPeriod != value)
                {
                    _watchdogPeriod = value;
                    OnPropertyChanged("WatchdogPeriod");
                }
            }
        }

        /// <summary>
        /// Backing field of the backup of maintain outputs on fallback.
        /// </summary>
        private bool _maintainOnFallback;

        /// <summary>
        /// Gets or sets the backup of maintain outputs on fallback command.
        /// </summary>
        public bool MaintainOnFallback
        {
            get
            {
                return _maintainOnFallback;
            }

            set
            {
                if (_maintainOnFallback != value)
                {
                    _maintainOnFallback = value;
                    OnPropertyChanged("MaintainOnFallback");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current management level selected is the same to the current project or not.
        /// </summary>
        public bool ManagementLevelChanging
        {
            get
            {
                // This is true when the user picked a level different from the saved project
                // level. The level is only applied to the project on save.
                return CurrentProject.ManagementLevel != ManagementLevelSelected;
            }
        }

        /// <summary>
        /// Backing field of <see cref="StringEndChar"/>.
        /// </summary>
        private StringEndChars _stringEndChar;

        /// <summary>
        /// Gets or sets the string end character instance.
        /// </summary>
        public StringEndChars StringEndChar
        {
            get
            {
                return _stringEndChar;
            }
            
            set
            {
                if (_stringEndChar != value)
                {
                    _stringEndChar = value;
                    OnPropertyChanged("StringEndChar");
                }
            }
        }

        /// <summary>
        /// Gets whether the management level of the current project supports string end chars or not
        /// </summary>
        public bool SupportsStringEndChars
        {
            get
            {
                // This reads the project's saved level, not the pending selection, so it changes
                // only after save.
                return Supports.SupportsStringEndChars(CurrentProject.ManagementLevel);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CpuBehaviorViewModel"/> class.
        /// </summary>
        /// <param name="behaviorConfiguration">The behavior configuration instance.</param>
        public CpuBehaviorViewModel(CpuBehaviorConfiguration behaviorConfiguration)
        {
            // With a null configuration the constructor returns early. The service and all
            // subscriptions stay unset, so any later member that reads them will throw.
            if (behaviorConfiguration == null)
            {
                return;
            }

            _behaviorConfiguration = behaviorConfiguration;
            // This subscription keeps the view model in sync when the model is changed elsewhere,
            // including by SaveCurrentViewModel itself.
            _behaviorConfiguration.PropertyChanged += ModelPropertyChanged;

            _managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            // The subscriptions to long-lived project objects hold this view model alive, since
            // none of them are ever removed here.
            CurrentProject.PropertyChanged += OnManagementLevelPropertyChanged;
            CurrentProject.HardwareConfiguration.Plc.Cpu.PropertyChanged += OnCpuPropertyChanged;
            CurrentProject.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs.CollectionChanged += PulseTrainOutputsOnCollectionChanged;
            CurrentProject.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs.CollectionCleared += PulseTrainOutputsOnCollectionCleared;
            // Outputs that already exist have to be hooked here, because the collection handlers
            // only see items added later.
            foreach (PulseTrainOutput pulseTrainOutput in CurrentProject.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs)
            {
                pulseTrainOutput.PropertyChanged += PulseTrainOutputOnPropertyChanged;
            }

            CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.PropertyChanged += OnTechnicalConfigurationChanged;
            // This must run before CleanCurrentViewModel, because it may reset the model's
            // starting mode, and the clean step then copies that value.
            UpdateStartingModesAvailability(CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.AllowStartWithAutoRunForced);

            _managementLevels = _managementLevelService.GetAllManagementLevelSortByDescending();

            // Loads the editable copy from the model and leaves the view model not dirty.
            CleanCurrentViewModel();
        }

        /// <summary>
        /// Called when TechnicalConfiguration changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void OnTechnicalConfigurationChanged(object sender, PropertyChangedEventArgs e)
        {
            TechnicalConfiguration technicalConfiguration = sender as TechnicalConfiguration;
            // Other technical configuration changes do not affect the starting modes.
            if (technicalConfiguration != null && e.PropertyName.Equals("AllowStartWithAutoRunForced"))
            {
                UpdateStartingModesAvailability(technicalConfiguration.AllowStartWithAutoRunForced);
            }
        }

        /// <summary>
        /// Called when CpuDeviceObject Reference changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void OnCpuPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CpuDeviceObject cpu = sender as CpuDeviceObject;
            if (cpu != null && e.PropertyName.Equals("Reference"))
            {
                // Only a notification is raised; the cached _managementLevels array itself is not
                // recomputed.
                this.OnCleanPropertyChanged("ManagementLevels");
            }
        }

        /// <summary>
        /// Called when PulseTrainOutputs changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void PulseTrainOutputsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Replace and Move events carry both lists. Unhooking first, then hooking, avoids
            // double subscription when the same item appears in both lists.
            if (e.OldItems != null)
            {
                foreach (object obj in e.OldItems)
                {
                    PulseTrainOutput pulseTrain = obj as PulseTrainOutput;
                    if (pulseTrain != null)
                    {
                        pulseTrain.PropertyChanged -= PulseTrainOutputOnPropertyChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (object obj in e.NewItems)
                {
                    PulseTrainOutput pulseTrain = obj as PulseTrainOutput;
                    if (pulseTrain != null)
                    {
                        pulseTrain.PropertyChanged += PulseTrainOutputOnPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Called when PulseTrainOutputs cleared.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void PulseTrainOutputsOnCollectionCleared(object sender, NotifyCollectionClearedEventArgs<PulseTrainOutput> e)
        {
            // A Clear gives no OldItems through CollectionChanged, so this separate event is
            // needed to unhook the removed outputs.
            foreach (PulseTrainOutput pulseTrainOutput in e.ClearedItems)
            {
                pulseTrainOutput.PropertyChanged -= PulseTrainOutputOnPropertyChanged;
            }
        }

        /// <summary>
        /// Called when a practical Pulse train property changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void PulseTrainOutputOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PulseTrainOutput pulseTrain = sender as PulseTrainOutput;
            if (pulseTrain != null && e.PropertyName.Equals("Type"))
            {
                this.OnCleanPropertyChanged("ManagementLevels");
            }
        }

        /// <summary>
        /// Called when the project management level changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void OnManagementLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ManagementLevel"))
            {
                // The field is written directly so that an outside level change resets the pending
                // selection without marking the view model dirty.
                _managementLevelSelected = CurrentProject.ManagementLevel;

                OnCleanPropertyChanged("ManagementLevelSelected");
                OnCleanPropertyChanged("ManagementLevelDescriptionSelected");
                OnCleanPropertyChanged("ManagementLevelChanging");
                OnCleanPropertyChanged("SupportsStringEndChars");
            }
        }

        /// <summary>
        /// Called when the entity property changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names not listed here still reach SetClean below.
            switch (e.PropertyName)
            {
                case "AutoSaveRamOnEeprom":
                    AutoSaveRamOnEeprom = _behaviorConfiguration.AutoSaveRamOnEeprom;
                    break;
                case "RunStopAddress":
                    RunStopAddress = _behaviorConfiguration.RunStopAddress;
                    break;
                case "StartingMode":
                    StartingMode = _behaviorConfiguration.StartingMode;
                    break;
                case "WatchdogPeriod":
                    WatchdogPeriod = _behaviorConfiguration.WatchdogPeriod;
                    break;
                case "MaintainOnFallback":
                    MaintainOnFallback = _behaviorConfiguration.MaintainOnFallback;
                    break;
                case "StringEndChar":
                    StringEndChar = _behaviorConfiguration.StringEndChar;
                    break;
            }

            // Any model change marks the whole view model clean, so pending user edits are no
            // longer flagged as dirty.
            SetClean();
        }

        /// <summary>
        /// Refreshes the starting modes available based on the Cpu technical configuration.
        /// StartingModes.AutoRunForced is only available when the Cpu allows it.
        /// </summary>
        /// <param name="allowStartWithAutoRunForced">indicates whether the Cpu allows starting with AutoRunForced.</param>
        private void UpdateStartingModesAvailability(bool allowStartWithAutoRunForced)
        {
            // If starting mode AutoRunForced is selected but is not available for the currunt Cpu, then set the starting mode as default.
            if (!allowStartWithAutoRunForced && (_startingMode == StartingModes.AutoRunForced || _behaviorConfiguration.StartingMode == StartingModes.AutoRunForced))
            {
                _behaviorConfiguration.StartingMode = StartingModes.Default;
            }

            // With the flag off, AutoRunForced is left out and the enum order is kept for the
            // rest.
            _startingModesAvailable = allowStartWithAutoRunForced ? Enum.GetValues(typeof(StartingModes)).Cast<StartingModes>().ToArray() : Enum.GetValues(typeof(StartingModes)).Cast<StartingModes>().Where(s => s != StartingModes.AutoRunForced).ToArray();
            OnCleanPropertyChanged("StartingModesAvailable");
        }

        #region Implementation of IDirtyViewModel

        /// <summary>
        /// Gets a value indicating whether the viewmodel is dirty.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        /// <summary>
        /// Save command.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // If validation fails, nothing is written and the view model stays dirty.
            if (IsValid)
            {
                // These shared singletons are cleaned up before the level is written. That level
                // change can affect what the Modbus and serial-line editors may show.
                ModbusViewModelSingleton.Cleanup();
                SerialLineProtocolIoScannerViewModelSingleton.Cleanup();

                _behaviorConfiguration.AutoSaveRamOnEeprom = AutoSaveRamOnEeprom;
                _behaviorConfiguration.RunStopAddress = RunStopAddress;
                _behaviorConfiguration.StartingMode = StartingMode;
                _behaviorConfiguration.WatchdogPeriod = WatchdogPeriod;
                // Setting the level fires OnManagementLevelPropertyChanged, which resets
                // _managementLevelSelected to the same value.
                CurrentProject.ManagementLevel = ManagementLevelSelected;
                _behaviorConfiguration.MaintainOnFallback = MaintainOnFallback;
                _behaviorConfiguration.StringEndChar = this.StringEndChar;
                
                // The model setters above feed back through ModelPropertyChanged. That handler
                // already calls SetClean; this call makes the final state certain.
                SetClean();
            }
        }

        /// <summary>
        /// Clean command.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            AutoSaveRamOnEeprom = _behaviorConfiguration.AutoSaveRamOnEeprom;
            RunStopAddress = _behaviorConfiguration.RunStopAddress;
            StartingMode = _behaviorConfiguration.StartingMode;
            WatchdogPeriod = _behaviorConfiguration.WatchdogPeriod;
            // This also raises the dependent level notifications through the setter.
            ManagementLevelSelected = CurrentProject.ManagementLevel;
            MaintainOnFallback = _behaviorConfiguration.MaintainOnFallback;
            StringEndChar = _behaviorConfiguration.StringEndChar;

            SetClean();
        }

        #endregion

        #region Implementing IDataErrorInfo interface

        /// <summary>
        /// Gets the validation status.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return string.IsNullOrEmpty(Error);
            }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "WatchdogPeriod":
                        // The allowed watchdog range is 10 to 500 inclusive; 9 or 501 is reported
                        // as an error.
                        if (_watchdogPeriod < 10 || _watchdogPeriod > 500)
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, 10, 500);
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
            get
            {
                // Only the watchdog is validated, so IsValid depends on that field alone.
                return this["WatchdogPeriod"];
            }
        }

        #endregion
    }
}
