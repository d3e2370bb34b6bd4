namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    using System.ComponentModel;
    using Entities.PLCObjects.FunctionBlocks;

    /// <summary>
    /// PID_View_Model
    /// </summary>
    public class PidViewModel : DataConfigurationViewModelBase, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Pid
        /// </summary>
        private Pid _pid;

        /// <summary>
        ///   PID advanced
        /// </summary>
        private readonly PidAdvancedViewModel _pidAdvancedViewModel;

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets Pid.
        /// </summary>
        /// <value>
        /// The Pid.
        /// </value>
        public Pid Pid
        {
            get
            {
                return _pid;
            }

            set
            {
                _pid = value;
                OnPropertyChanged("Pid");
            }
        }

        /// <summary>
        /// Gets Pid advanced view model.
        /// </summary>
        public PidAdvancedViewModel PidAdvancedViewModel
        {
            get { return _pidAdvancedViewModel; }
        }

        #endregion

        #region Constructor

        /// <summary>
        ///   Create a PID view model
        /// </summary>
        /// <param name="pid"> Pid target. </param>
        public PidViewModel(Pid pid)
            : base(pid, true)
        {
            // A null pid leaves _pidAdvancedViewModel null, so any later member that touches the
            // advanced view model (DeepDirty, saving, cleaning, validation, model change handling)
            // throws; only UnsubscribeEvent checks for null.
            if (null == pid)
            {
                return;
            }

            _pid = pid;

            // The advanced view model wraps the same Pid instance, so both view models edit one
            // model and this class keeps their view state in step.
            _pidAdvancedViewModel = new PidAdvancedViewModel(pid);
            _pidAdvancedViewModel.PropertyChanged += OnAdvancedViewModelChanged;
            // The subscription is made before SetClean so that the advanced view model starts
            // clean and every later change it raises is reported here.
            _pidAdvancedViewModel.SetClean();

            // Called last so that neither view model starts dirty from the work done while
            // building them.
            SetClean();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Advanced view model changed.
        /// </summary>
		/// <param name="sender"> Event sender. </param>
        /// <param name="e"> Event parameters. </param>
        private void OnAdvancedViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty or null property name is skipped, so a change raised with no property name
            // does not mark this view model through PidAdvancedViewModel.
            if (!string.IsNullOrEmpty(e.PropertyName))
            {
                // Raising under the name "PidAdvancedViewModel" lets a bound view run the indexer
                // for that column and show PidBadConfigured while the advanced settings are
                // invalid.
                OnCleanPropertyChanged("PidAdvancedViewModel");
            }
        }
	
        /// <summary>
        /// Called when [__pid_ property changed].
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The <see cref="PropertyChangedEventArgs"/> instance containing the event data. </param>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (null == e)
            {
                return;
            }

            // Each model property is copied into the same-named advanced property so the basic and
            // advanced screens show one value. A property not listed here is not copied, though
            // both view models are still set clean below.
            switch (e.PropertyName)
            {
                case "Type":
                    _pidAdvancedViewModel.Type = _pid.Type;
                    break;
                case "WordAddress":
                    _pidAdvancedViewModel.WordAddress = _pid.WordAddress;
                    break;
                case "PidStatesEnabled":
                    _pidAdvancedViewModel.PidStatesEnabled = _pid.PidStatesEnabled;
                    break;
                case "PidStates":
                    _pidAdvancedViewModel.PidStates = _pid.PidStates;
                    break;
                case "Measurement":
                    _pidAdvancedViewModel.Measurement = _pid.Measurement;
                    break;
                case "MeasureRangeAuthorized":
                    _pidAdvancedViewModel.MeasureRangeAuthorized = _pid.MeasureRangeAuthorized;
                    break;
                case "MeasureRangeMinValue":
                    _pidAdvancedViewModel.MeasureRangeMinValue = _pid.MeasureRangeMinValue;
                    break;
                case "MeasureRangeMaxValue":
                    _pidAdvancedViewModel.MeasureRangeMaxValue = _pid.MeasureRangeMaxValue;
                    break;
                case "ConversionAuthorized":
                    _pidAdvancedViewModel.ConversionAuthorized = _pid.ConversionAuthorized;
                    break;
                case "ConversionMinValue":
                    _pidAdvancedViewModel.ConversionMinValue = _pid.ConversionMinValue;
                    break;
                case "ConversionMaxValue":
                    _pidAdvancedViewModel.ConversionMaxValue = _pid.ConversionMaxValue;
                    break;
                case "FilterAuthorized":
                    _pidAdvancedViewModel.FilterAuthorized = _pid.FilterAuthorized;
                    break;
                case "FilterValue":
                    _pidAdvancedViewModel.FilterValue = _pid.FilterValue;
                    break;
                case "AlarmsActivated":
                    _pidAdvancedViewModel.AlarmsActivated = _pid.AlarmsActivated;
                    break;
                case "AlarmLowValue":
                    _pidAdvancedViewModel.AlarmLowValue = _pid.AlarmLowValue;
                    break;
                case "AlarmLowOutput":
                    _pidAdvancedViewModel.AlarmLowOutput = _pid.AlarmLowOutput;
                    break;
                case "AlarmHighValue":
                    _pidAdvancedViewModel.AlarmHighValue = _pid.AlarmHighValue;
                    break;
                case "AlarmHighOutput":
                    _pidAdvancedViewModel.AlarmHighOutput = _pid.AlarmHighOutput;
                    break;
                case "Setpoint":
                    _pidAdvancedViewModel.Setpoint = _pid.Setpoint;
                    break;
                case "CorrectorType":
                    _pidAdvancedViewModel.CorrectorType = _pid.CorrectorType;
                    break;
                case "ProportionalCoefficient":
                    _pidAdvancedViewModel.ProportionalCoefficient = _pid.ProportionalCoefficient;
                    break;
                case "IntegralActionCoefficient":
                    _pidAdvancedViewModel.IntegralActionCoefficient = _pid.IntegralActionCoefficient;
                    break;
                case "DerivativeActionCoefficient":
                    _pidAdvancedViewModel.DerivativeActionCoefficient = _pid.DerivativeActionCoefficient;
                    break;
                case "SamplingPeriod":
                    _pidAdvancedViewModel.SamplingPeriod = _pid.SamplingPeriod;
                    break;
                case "AtModeAuthorized":
                    _pidAdvancedViewModel.AtModeAuthorized = _pid.AtModeAuthorized;
                    break;
                case "CorrectorDynamicWord":
                    _pidAdvancedViewModel.CorrectorDynamicWord = _pid.CorrectorDynamicWord;
                    break;
                case "CorrectorDynamic":
                    _pidAdvancedViewModel.CorrectorDynamic = _pid.CorrectorDynamic;
                    break;
                case "Trigger":
                    _pidAdvancedViewModel.Trigger = _pid.Trigger;
                    break;
                case "ActionType":
                    _pidAdvancedViewModel.ActionType = _pid.ActionType;
                    break;
                case "ActionBit":
                    _pidAdvancedViewModel.ActionBit = _pid.ActionBit;
                    break;
                case "LimitsModeType":
                    _pidAdvancedViewModel.LimitsModeType = _pid.LimitsModeType;
                    break;
                case "LimitsBit":
                    _pidAdvancedViewModel.LimitsBit = _pid.LimitsBit;
                    break;
                case "MinLimit":
                    _pidAdvancedViewModel.MinLimit = _pid.MinLimit;
                    break;
                case "MaxLimit":
                    _pidAdvancedViewModel.MaxLimit = _pid.MaxLimit;
                    break;
                case "ManualModeType":
                    _pidAdvancedViewModel.ManualModeType = _pid.ManualModeType;
                    break;
                case "ManualModeBit":
                    _pidAdvancedViewModel.ManualModeBit = _pid.ManualModeBit;
                    break;
                case "ManualModeOutput":
                    _pidAdvancedViewModel.ManualModeOutput = _pid.ManualModeOutput;
                    break;
                case "AnalogOutput":
                    _pidAdvancedViewModel.AnalogOutput = _pid.AnalogOutput;
                    break;
                case "PwmOutputEnabled":
                    _pidAdvancedViewModel.PwmOutputEnabled = _pid.PwmOutputEnabled;
                    break;
                case "PwmPeriod":
                    _pidAdvancedViewModel.PwmPeriod = _pid.PwmPeriod;
                    break;
                case "PwmOutputBit":
                    _pidAdvancedViewModel.PwmOutputBit = _pid.PwmOutputBit;
                    break;
            }

            // Setting both clean after the copy keeps a change that came from the model from
            // counting as a user edit; the advanced one is cleaned first because DeepDirty reads
            // both.
            _pidAdvancedViewModel.SetClean();
            SetClean();
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Whenever the container ViewModel needs to know if its model has been touched
        /// It needs to look at whether its allied view model is dirty as well as itself.
        /// </summary>
        public override bool DeepDirty
        {
            // Dirty when either this view model or the advanced one has edits, so saving or
            // discarding must cover both.
            get { return base.DeepDirty || _pidAdvancedViewModel.DeepDirty; }
        }

        /// <summary>
        /// Saves the current state value of. i.e. set the Main Model to the State of the ViewModel.
        /// If this is a container view model, it should also save the child view model State
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // The advanced view model is saved first, before this one, and no validity check is
            // made here; SaveAdvancedViewModel is the variant that checks.
            _pidAdvancedViewModel.SaveCurrentViewModel();
            base.SaveCurrentViewModel();
        }

        /// <summary>
        /// Saves the state of the advanced view model.
        /// </summary>
        public void SaveAdvancedViewModel()
        {
            // When the advanced settings are invalid nothing is saved, not even this view model,
            // so its pending edits remain.
            if (_pidAdvancedViewModel.IsValid)
            {
                _pidAdvancedViewModel.SaveCurrentViewModel();
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Cleans (i.e. internally). is called after Saving. 
        /// it also to cancel all changes to the ViewModel and reset it to the Model State
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Nothing is reset when neither view model has edits; otherwise the advanced view
            // model is reset before this one.
            if (DeepDirty)
            {
                _pidAdvancedViewModel.CleanCurrentViewModel();
                base.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        public override bool IsValid
        {
            // Valid only when the base rules hold and Error is empty, which also needs the
            // advanced view model to be valid.
            get { return base.IsValid && string.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Gets an individual validation error.
        /// </summary>
        /// <param name="columnName"> Error to get. </param>
        /// <returns> Individual validation error. </returns>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "PidAdvancedViewModel":
                        // Only this column is checked against the advanced view model; a failure
                        // there is reported as a single PidBadConfigured message, not as the
                        // separate field errors.
                        return _pidAdvancedViewModel.IsValid ? base[columnName] :
                            Resources.LocalizationResources.PidBadConfigured;
                    default:
                        return base[columnName];
                }
            }
        }

        /// <summary>
        /// Gets a message that describes any validation errors for this object.
        /// </summary>
        /// <value> The error. </value>
        public override string Error
        {
            // The base error text and the advanced view model message are joined with no
            // separator, so IsValid treats any non-empty part as invalid.
            get { return base.Error + this["PidAdvancedViewModel"]; }
        }

        /// <summary>
        /// Unsubscribes the event.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            // Checks for null because the constructor returns early on a null pid and never
            // creates the advanced view model.
            base.UnsubscribeEvent();
            if (null != _pidAdvancedViewModel)
            {
                _pidAdvancedViewModel.PropertyChanged -= OnAdvancedViewModelChanged;
            }
        }
        #endregion
    }
}
