/*
 * Keeps an editable text copy of a fast task configuration's period and subroutine, validates it,
 * and writes it back to the configuration only on save. Changes raised by the configuration are
 * copied into the text fields, and project management level changes recompute the lowest allowed
 * period (1, 2 or 5) and raise the stored period when it falls below the new limit. The
 * constructor subscribes to both sources and then loads the fields through CleanCurrentViewModel,
 * so the view model starts in its clean state.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask
{
    public class FastTaskViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo
    {
        /// <summary>
        /// The configuration being edited; it is read on load and written only by
        /// SaveCurrentViewModel or by the management level clamp.
        /// </summary>
        private readonly FastTaskConfiguration _source;

        /// <summary>
        /// Kept as text so that non-numeric or empty input can be held and reported by validation
        /// instead of being rejected when set.
        /// </summary>
        private string _period;
        private string _fastTaskSubroutine;

        /// <summary>
        /// Lower bound of the period range, shared by the range label and the Period validation;
        /// 255 is always the upper bound.
        /// </summary>
        private int _minPeriodAllowed;

        public string Period
        {
            get { return _period; }
            set
            {
                if (_period == value) return;

                _period = value;
                OnPropertyChanged("Period");
            
                // WarnUserCpuRisk is computed from _period, so it must be raised again whenever
                // the text changes.
                OnCleanPropertyChanged("WarnUserCpuRisk");
            }
        }

        public string FastTaskSubroutine
        {
            get { return _fastTaskSubroutine; }
            set
            {
                if (_fastTaskSubroutine == value) return;

                _fastTaskSubroutine = value;
                OnPropertyChanged("FastTaskSubroutine");
                // Used depends only on the subroutine text, so its notification follows every
                // subroutine change.
                OnPropertyChanged("Used");
            }
        }

        public bool Used
        {
            get { return !string.IsNullOrEmpty(_fastTaskSubroutine); }
        }

        public bool WarnUserCpuRisk
        {
            get
            {
                int portVal;
                // True only when the management level allows periods below 5 and the text parses
                // to less than 5, e.g. "3" gives true, while "5" or "abc" give false.
                return Supports.SupportsFastLower5Milli(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel) && int.TryParse(_period, out portVal) && portVal < 5;
            }
        }

        public string FastTaskPeriodRange
        {
            get { return string.Format(LocalizationResources.lblFastTaskPeriod, _minPeriodAllowed, 255); }
        }

        #region Constructor

        public FastTaskViewModel(FastTaskConfiguration source)
        {
            _source = source;

            _source.PropertyChanged += ModelChanged;
            SoMachineBasicContext.Instance.CurrentProject.PropertyChanged += OnManagementLevelPropertyChanged;

            _minPeriodAllowed = 5;
            // Example: a level that supports periods below 2 gives a minimum of 1, one that
            // supports only below 5 gives 2, and any other gives 5.
            if (Supports.SupportsFastLower2Milli(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
            {
                _minPeriodAllowed = 1;
            }
            else if (Supports.SupportsFastLower5Milli(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
            {
                _minPeriodAllowed = 2;
            }
     
            CleanCurrentViewModel();
            OnCleanPropertyChanged("FastTaskPeriodRange");
            OnCleanPropertyChanged("WarnUserCpuRisk");
        }

        private void ModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // The dirty state is read before the fields are updated so that a change coming from
            // the model does not leave a previously clean view model dirty.
            bool deepDirty = DeepDirty;

            switch (e.PropertyName)
            {
                case "Period":
                    Period = _source.Period.ToString(CultureInfo.InvariantCulture);
                    break;
                case "FastTaskSubroutine":
                    FastTaskSubroutine = _source.FastTaskSubroutine;
                    break;
            }

            if (!deepDirty)
                SetClean();
        }

        /// <summary>
        /// Manage the minPeriodAllowed value when the management level changed
        /// </summary>
        /// <param name="sender">SourceObject</param>
        /// <param name="e">Event Argument when sth changed.</param>
        private void OnManagementLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var changedProject = sender as ProjectDescriptor;
            if (e.PropertyName.Equals("ManagementLevel") && changedProject != null)
            {
                // Example: a stored period of 3 when the new level no longer allows below 5
                // becomes 5; a period of 1 when only below 2 is lost becomes 2.
                if (!Supports.SupportsFastLower5Milli(changedProject.ManagementLevel) && _source.Period < 5)
                {
                    _source.Period = 5;
                }
                else if (!Supports.SupportsFastLower2Milli(changedProject.ManagementLevel) && _source.Period < 2)
                {
                    _source.Period = 2;
                }
                // The minimum is recomputed from the current project after any clamp, using the
                // same rules as the constructor.
                _minPeriodAllowed = 5;
                if (Supports.SupportsFastLower2Milli(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                {
                    _minPeriodAllowed = 1;
                }
                else if (Supports.SupportsFastLower5Milli(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                {
                    _minPeriodAllowed = 2;
                }
                OnCleanPropertyChanged("FastTaskPeriodRange");
                OnCleanPropertyChanged("WarnUserCpuRisk");
                OnCleanPropertyChanged("Period");
            }
        }

        public bool DeepDirty
        {
            get { return Dirty; }
        }

        public void SaveCurrentViewModel()
        {
            // Nothing is written while any validation message exists; when Used is false there are
            // no messages, so an unparseable period is then skipped while the subroutine is still
            // written.
            if (IsValid)
            {
                int periodValue;
                if (Int32.TryParse(_period, out periodValue))
                {
                    _source.Period = periodValue;
                }
                
                _source.FastTaskSubroutine = FastTaskSubroutine;
                SetClean();
            }
        }

        public void CleanCurrentViewModel()
        {
            // Periods are formatted with the invariant culture so that they parse back with
            // Int32.TryParse without culture-specific digits or separators.
            Period = _source.Period.ToString(CultureInfo.InvariantCulture);
            FastTaskSubroutine = _source.FastTaskSubroutine;
            SetClean();
        }
        #endregion

        #region IDataErrorInfo

        public bool IsValid
        {
            get { return String.IsNullOrEmpty(Error); }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Period":
                        // The period is only checked when a subroutine is assigned; an unused fast
                        // task accepts any period text.
                        if (Used)
                        {
                            int portVal;
                            if (Int32.TryParse(_period, out portVal))
                            {
                                // Example: with a minimum of 2, "0" and "300" both return the
                                // range message formatted with 2 and 255.
                                if (portVal < _minPeriodAllowed || portVal > 255)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, _minPeriodAllowed, 255);
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(_period))
                                    return LocalizationResources.RequiredFieldEmpty;

                                return LocalizationResources.InvalidValue;
                            }
                        }
                        break;
                    case "FastTaskSubroutine":
                        if (Used && String.IsNullOrEmpty(FastTaskSubroutine))
                        {
                            return LocalizationResources.NoSelectedSubroutineErrorMsg;
                        }
                        break;
                    default:
                        break;
                }
                return String.Empty;
            }
        }

        public string Error
        {
            // Both messages are joined, so Error is empty only when each property returns an empty
            // string.
            get { return this["Period"] + this["FastTaskSubroutine"]; }
        }

        #endregion

    }
}
