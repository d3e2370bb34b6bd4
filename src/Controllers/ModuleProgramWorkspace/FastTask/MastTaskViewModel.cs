namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask
{
    using System.ComponentModel;
    using System.Globalization;
    using Business.Resources;
    using Controllers.Common;
    using Entities;
    using Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

    /// <summary>
    /// View model for the Mast Task management.
    /// </summary>
    public class MastTaskViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel
    {
        /// <summary>
        /// The Mast task source
        /// </summary>
        private readonly MastTaskConfiguration _source;

        /// <summary>
        /// Backing field of old cycle mode.
        /// </summary>
        private string _periodScan;

        /// <summary>
        /// Gets or sets old cycle mode.
        /// </summary>
        public string PeriodScan
        {
            get
            {
                return _periodScan;
            }

            set
            {
                if (_periodScan != value)
                {
                    _periodScan = value;
                    OnPropertyChanged("PeriodScan");
                }
            }
        }

        /// <summary>
        /// Backing field of use old cycle mode
        /// </summary>
        private bool _usePeriodScan;

        /// <summary>
        /// Gets or sets use old cycle mode.
        /// </summary>
        public bool UsePeriodScanMode
        {
            get
            {
                return _usePeriodScan;
            }

            set
            {
                if (_usePeriodScan != value)
                {
                    _usePeriodScan = value;
                    OnPropertyChanged("UsePeriodScanMode");
                    // Raised so that the PeriodScan validation, which depends on this flag, is
                    // re-run without marking the view model dirty.
                    OnCleanPropertyChanged("PeriodScan");
                }
            }
        }

        /// <summary>
        /// Mast Task  minimum Supported period
        /// </summary>
        private int _minPeriodAllowed;

        /// <summary>
        /// Gets the Mast Task period range supported.
        /// </summary>
        public string MastTaskPeriodRange
        {
            get
            {
                // The range text shows the current minimum (1 or 2) and a fixed maximum of 150.
                return string.Format(LocalizationResources.lblFastTaskPeriod, _minPeriodAllowed, 150);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MastTaskViewModel" /> class.
        /// </summary>
        /// <param name="source">
        /// Mast Task instance.
        /// </param>
        public MastTaskViewModel(MastTaskConfiguration source)
        {
            _source = source;
            _source.PropertyChanged += ModelChanged;
            SoMachineBasicContext.Instance.CurrentProject.PropertyChanged += OnManagementLevelPropertyChanged;
            // The default minimum period is 2; levels that support a one-millisecond master task
            // lower it to 1.
            _minPeriodAllowed = 2;
            if (Supports.SupportsMastOneMilli(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
            {
                _minPeriodAllowed = 1;
            }

            CleanCurrentViewModel();
            // Raised after the clean step so the range label starts from the computed minimum.
            OnCleanPropertyChanged("MastTaskPeriodRange");
        }

        /// <summary>
        /// Called when [model property changed].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void ModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // The dirty state is captured before the setters below run, because they mark the view
            // model dirty. It is restored only if the view model was clean before, so pending user
            // edits keep their dirty flag.
            var currentDirty = DeepDirty;

            switch (e.PropertyName)
            {
                case "PeriodScan":
                    // The invariant culture keeps the text parseable by the int.TryParse in
                    // SaveCurrentViewModel.
                    PeriodScan = _source.PeriodScan.ToString(CultureInfo.InvariantCulture);
                    break;
                case "UsePeriodScanMode":
                    UsePeriodScanMode = _source.UsePeriodScanMode;
                    break;
            }

            if (!currentDirty)
            {
                SetClean();
            }
        }

        /// <summary>
        /// Called when the project management level changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event argument.</param>
        private void OnManagementLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProjectDescriptor project = sender as ProjectDescriptor;
            if (e.PropertyName.Equals("ManagementLevel") && project != null)
            {
                // A period of 1 becomes invalid when the new level lacks one-millisecond support,
                // so the model is raised to 2. ModelChanged then pushes that value into
                // PeriodScan.
                if (!Supports.SupportsMastOneMilli(project.ManagementLevel) && _source.PeriodScan < 2)
                {
                    _source.PeriodScan = 2;
                }

                _minPeriodAllowed = 2;
                if (Supports.SupportsMastOneMilli(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                {
                    _minPeriodAllowed = 1;
                }

                // Raised so the period is re-validated against the new minimum.
                OnCleanPropertyChanged("PeriodScan");
                OnCleanPropertyChanged("MastTaskPeriodRange");
            }            
        }

        #region Implementation of IDirtyViewModel

        /// <summary>
        /// Gets a value indicating whether the viewmodel is dirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }

        /// <summary>
        /// Initializes a new validate command.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                int periodScan;
                // When parsing fails, the model period is left unchanged. That happens only when
                // period mode is off, since validation skips the field then.
                if (int.TryParse(_periodScan, out periodScan))
                {
                    _source.PeriodScan = periodScan;
                }

                _source.UsePeriodScanMode = UsePeriodScanMode;

                SetClean();
            }
        }

        /// <summary>
        /// Cleans changes to current viewmodel (i.e. sets dirty to false and resets validation rules)
        /// </summary>
        public void CleanCurrentViewModel()
        {
            PeriodScan = _source.PeriodScan.ToString(CultureInfo.InvariantCulture);
            UsePeriodScanMode = _source.UsePeriodScanMode;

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
                int value;

                switch (columnName)
                {
                    case "PeriodScan":
                        // With period mode off, any text, even empty or non-numeric, passes.
                        if (_usePeriodScan)
                        {
                            if (int.TryParse(_periodScan, out value))
                            {
                                // Example: with a minimum of 2, the value 1 fails and so does 151,
                                // while 2 through 150 pass.
                                if (value < _minPeriodAllowed || value > 150)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, _minPeriodAllowed, 150);
                                }
                            }
                            else
                            {
                                // Empty or null text reports a required field; other text that
                                // fails to parse, such as "1.5", reports an invalid value.
                                return string.IsNullOrEmpty(_periodScan) ? LocalizationResources.RequiredFieldEmpty : LocalizationResources.InvalidValue;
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
            get
            {
                return this["PeriodScan"];
            }
        }

        #endregion
    }
}
