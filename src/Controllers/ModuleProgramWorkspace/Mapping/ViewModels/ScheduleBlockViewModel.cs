/*
 * Edits one ScheduleBlock through a bindable copy of its fields. The constructor copies the
 * block's state in, the setters raise change notifications, and the string indexer reports
 * validation messages that IsValid combines. Start and end dates are split into month and day
 * fields for editing, while the full DateTime fields keep the hour and minute.
 * SaveCurrentViewModel writes the copy back only when it is valid, CleanCurrentViewModel reloads
 * it from the block, and OnModelPropertyChanged pulls in changes made to the block elsewhere.
 * Configured drives most of the behaviour: it gates validation and online editing, and decides
 * whether the output bit, days and dates are saved or cleared.
 */
#region using

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class ScheduleBlockViewModel : DataConfigurationViewModelBase
    {
        #region Local properties

        /// <summary>
        /// These names are both change-notification keys and validation keys. In the indexer the
        /// StartDay/StartMonth pair shares one result, and so does the EndDay/EndMonth pair.
        /// </summary>
        public const string OutputBitPropertyName = "OutputBit";
        public const string StartMonthPropertyName = "StartMonth";
        public const string StartDayPropertyName = "StartDay";
        public const string StartDatePropertyName = "StartDate";
        public const string EndMonthPropertyName = "EndMonth";
        public const string EndDayPropertyName = "EndDay";
        public const string EndDatePropertyName = "EndDate";
        public const string MondayPropertyName = "Monday";
        public const string TuesdayPropertyName = "Tuesday";
        public const string WednesdayPropertyName = "Wednesday";
        public const string ThursdayPropertyName = "Thursday";
        public const string FridayPropertyName = "Friday";
        public const string SaturdayPropertyName = "Saturday";
        public const string SundayPropertyName = "Sunday";

        /// <summary>
        /// This is the edited model. It is read on load, on reset and on model change, and it is
        /// written only by SaveCurrentViewModel.
        /// </summary>
        private readonly ScheduleBlock _scheduleBlock;

        /// <summary>
        /// Working copies that the UI edits. They can differ from _scheduleBlock until they are
        /// saved or reset.
        /// </summary>
        private bool _configured;
        private string _outputBit;
        /// <summary>
        /// Month and day are edited apart from _startDate. On save, only the hour and minute are
        /// taken from _startDate, so its own date part is never written back.
        /// </summary>
        private int _startMonth;
        private int _startDay;
        private DateTime _startDate;
        private int _endMonth;
        private int _endDay;
        private DateTime _endDate;
        private bool _monday;
        private bool _tuesday;
        private bool _wednesday;
        private bool _thursday;
        private bool _friday;
        private bool _saturday;
        private bool _sunday;

        #endregion

        /// <summary>
        /// True as soon as Usages holds any entry, including the auto-configuration entry that
        /// Configured adds.
        /// </summary>
        public bool Used
        {
            get
            {
                return Usages.Count > 0;
            }
        }

        public bool Configured
        {
            get
            {
                return _configured;
            }

            set
            {
                if (_configured != value)
                {
                    _configured = value;

                    // Keeps the auto-configuration entry in Usages in step with the flag. Contains
                    // is checked first, so the entry is never added twice or removed when absent.
                    // Used is raised only when the list actually changed.
                    if (!_configured)
                    {
                        if (Usages.Contains(CommonResources.LocalizationResources.AutoConfigurationUsage))
                        {
                            Usages.Remove(CommonResources.LocalizationResources.AutoConfigurationUsage);
                            this.OnPropertyChanged("Used");
                        }
                    }
                    else
                    {
                        if (!Usages.Contains(CommonResources.LocalizationResources.AutoConfigurationUsage))
                        {
                            Usages.Add(CommonResources.LocalizationResources.AutoConfigurationUsage);
                            this.OnPropertyChanged("Used");
                        }
                    }

                    // The indexer reports date and output-bit errors only while the block is
                    // configured. These names are raised again so that bindings re-read their
                    // validation after the flag flips.
                    this.OnPropertyChanged(OutputBitPropertyName);
                    this.OnPropertyChanged(StartDayPropertyName);
                    this.OnPropertyChanged(StartMonthPropertyName);
                    this.OnPropertyChanged(EndDayPropertyName);
                    this.OnPropertyChanged(EndMonthPropertyName);
                    this.OnPropertyChanged("Configured");
                }
            }
        }

        public string OutputBit
        {
            get
            {
                return _outputBit;
            }

            set
            {
                _outputBit = value;
                OnPropertyChanged(OutputBitPropertyName);
            }
        }

        public int StartMonth
        {
            get
            {
                return _startMonth;
            }

            set
            {
                _startMonth = value;
                OnPropertyChanged(StartMonthPropertyName);
            }
        }

        public int StartDay
        {
            get
            {
                return _startDay;
            }

            set
            {
                _startDay = value;
                OnPropertyChanged(StartDayPropertyName);
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }

            set
            {
                _startDate = value;
                OnPropertyChanged(StartDatePropertyName);
            }
        }

        public int EndMonth
        {
            get
            {
                return _endMonth;
            }

            set
            {
                _endMonth = value;
                OnPropertyChanged(EndMonthPropertyName);
            }
        }

        public int EndDay
        {
            get
            {
                return _endDay;
            }

            set
            {
                _endDay = value;
                OnPropertyChanged(EndDayPropertyName);
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }

            set
            {
                _endDate = value;
                OnPropertyChanged(EndDatePropertyName);
            }
        }

        public bool Monday
        {
            get
            {
                return _monday;
            }

            set
            {
                if (value != _monday)
                {
                    _monday = value;
                    OnPropertyChanged(MondayPropertyName);
                }
            }
        }

        public bool Tuesday
        {
            get
            {
                return _tuesday;
            }

            set
            {
                _tuesday = value;
                OnPropertyChanged(TuesdayPropertyName);
            }
        }

        public bool Wednesday
        {
            get
            {
                return _wednesday;
            }

            set
            {
                _wednesday = value;
                OnPropertyChanged(WednesdayPropertyName);
            }
        }

        public bool Thursday
        {
            get
            {
                return _thursday;
            }

            set
            {
                _thursday = value;
                OnPropertyChanged(ThursdayPropertyName);
            }
        }

        public bool Friday
        {
            get
            {
                return _friday;
            }

            set
            {
                _friday = value;
                OnPropertyChanged(FridayPropertyName);
            }
        }

        public bool Saturday
        {
            get
            {
                return _saturday;
            }

            set
            {
                _saturday = value;
                OnPropertyChanged(SaturdayPropertyName);
            }
        }

        public bool Sunday
        {
            get
            {
                return _sunday;
            }

            set
            {
                _sunday = value;
                OnPropertyChanged(SundayPropertyName);
            }
        }

        /// <summary>
        /// Localized month names offered for the month fields. The list is built once in the
        /// constructor.
        /// </summary>
        public ObservableCollection<string> Months { get; private set; }

        /// <summary>
        /// Online editing is allowed only for a configured block.
        /// </summary>
        public override bool IsEditableOnline
        {
            get
            {
                return Configured;
            }
        }
        #region Constructor

        /// <summary>
        /// With a null block every field keeps its default, but Months is still built and SetClean
        /// still runs.
        /// </summary>
        public ScheduleBlockViewModel(ScheduleBlock scheduleBlock)
            : base(scheduleBlock, true)
        {
            _scheduleBlock = scheduleBlock;

            if (scheduleBlock != null)
            {
                _configured = _scheduleBlock.Configured;
                _outputBit = _scheduleBlock.OutputBit;
                // StartDate is split into month and day so that each can be bound on its own.
                // _startDate still carries the time of day used on save.
                _startMonth = _scheduleBlock.StartDate.Month;
                _startDay = _scheduleBlock.StartDate.Day;
                _startDate = _scheduleBlock.StartDate;
                _endMonth = _scheduleBlock.EndDate.Month;
                _endDay = _scheduleBlock.EndDate.Day;
                _endDate = _scheduleBlock.EndDate;
                _monday = _scheduleBlock.Monday;
                _tuesday = _scheduleBlock.Tuesday;
                _wednesday = _scheduleBlock.Wednesday;
                _thursday = _scheduleBlock.Thursday;
                _friday = _scheduleBlock.Friday;
                _saturday = _scheduleBlock.Saturday;
                _sunday = _scheduleBlock.Sunday;
            }

            // Falls back from the current culture to the invariant culture, and then to an empty
            // list if neither is available.
            if (DateTimeFormatInfo.CurrentInfo != null)
            {
                Months = new ObservableCollection<string>(DateTimeFormatInfo.CurrentInfo.MonthNames);
            }
            else if (DateTimeFormatInfo.InvariantInfo != null)
            {
                Months = new ObservableCollection<string>(DateTimeFormatInfo.InvariantInfo.MonthNames);
            }
            else
            {
                Months = new ObservableCollection<string>();
            }

            // DateTimeFormatInfo.MonthNames has thirteen entries, and the last is empty for
            // twelve-month calendars. Removing it leaves only the real month names.
            if (Months.Contains(string.Empty))
            {
                Months.Remove(string.Empty);
            }

            // Runs last, once every field holds the block's values.
            SetClean();
        }
        #endregion

        #region Overriden methods

        /// <summary>
        /// Mirrors a change on the block into the matching view-model property through its setter,
        /// so bindings are notified. Property names not listed here go only to the base class.
        /// </summary>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.PropertyName == "Configured")
            {
                // Uses the Configured setter so that the usage entry and the revalidation
                // notifications follow the block.
                Configured = _scheduleBlock.Configured;
            }

            else if (e.PropertyName == OutputBitPropertyName)
            {
                OutputBit = _scheduleBlock.OutputBit;
            }

            else if (e.PropertyName == StartDatePropertyName)
            {
                // A single StartDate change on the block refreshes all three start fields: month
                // and day first, then the full date.
                StartMonth = _scheduleBlock.StartDate.Month;
                StartDay = _scheduleBlock.StartDate.Day;
                StartDate = _scheduleBlock.StartDate;
            }

            else if (e.PropertyName == EndDatePropertyName)
            {
                EndMonth = _scheduleBlock.EndDate.Month;
                EndDay = _scheduleBlock.EndDate.Day;
                EndDate = _scheduleBlock.EndDate;
            }

            else if (e.PropertyName == MondayPropertyName)
            {
                Monday = _scheduleBlock.Monday;
            }

            else if (e.PropertyName == TuesdayPropertyName)
            {
                Tuesday = _scheduleBlock.Tuesday;
            }

            else if (e.PropertyName == WednesdayPropertyName)
            {
                Wednesday = _scheduleBlock.Wednesday;
            }

            else if (e.PropertyName == ThursdayPropertyName)
            {
                Thursday = _scheduleBlock.Thursday;
            }

            else if (e.PropertyName == FridayPropertyName)
            {
                Friday = _scheduleBlock.Friday;
            }

            else if (e.PropertyName == SaturdayPropertyName)
            {
                Saturday = _scheduleBlock.Saturday;
            }

            else if (e.PropertyName == SundayPropertyName)
            {
                Sunday = _scheduleBlock.Sunday;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Returns an empty string when a field is valid and a message otherwise. For an
        /// unconfigured block, these three cases fall through to the base indexer.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // Month and day are checked as a pair, so both keys give the same message. For
                    // example, changing only the day re-checks it together with the current
                    // _startMonth.
                    case StartDayPropertyName:
                    case StartMonthPropertyName:
                        if (_configured)
                        {
                            if (!MappingValidationHelper.IsValidDateCombination(_startMonth, _startDay))
                            {
                                return LocalizationResources.InvalidStartDateCombination;
                            }

                            return string.Empty;
                        }

                        break;

                    case EndDayPropertyName:
                    case EndMonthPropertyName:
                        if (_configured)
                        {
                            if (!MappingValidationHelper.IsValidDateCombination(_endMonth, _endDay))
                            {
                                return LocalizationResources.InvalidEndDateCombination;
                            }

                            return string.Empty;
                        }

                        break;
                    case OutputBitPropertyName:
                        if (_configured)
                        {
                            // The helper's string is returned directly as the message, and is
                            // empty when the bit is accepted.
                            return MappingValidationHelper.IsValidOutputForScheduleBlock(SoMachineBasicContext.Instance.CurrentProject, _outputBit, false);
                        }

                        break;
                }

                return base[columnName];
            }
        }

        public override bool IsValid
        {
            get
            {
                // Only the day keys are queried because each shares its indexer case with its
                // month key. An unconfigured block needs only the base check.
                return base.IsValid && (!_configured || (string.IsNullOrEmpty(this[StartDayPropertyName]) && string.IsNullOrEmpty(this[EndDayPropertyName]) && string.IsNullOrEmpty(this[OutputBitPropertyName])));
            }
        }

        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                // Must run before the model is written, because UpdateUsages reads
                // _scheduleBlock.OutputBit as the old bit. After the assignments below, it would
                // see the new bit instead.
                UpdateUsages();
                _scheduleBlock.Configured = _configured;
                if (_configured)
                {
                    _scheduleBlock.OutputBit = _outputBit;
                    _scheduleBlock.Monday = _monday;
                    _scheduleBlock.Tuesday = _tuesday;
                    _scheduleBlock.Wednesday = _wednesday;
                    _scheduleBlock.Thursday = _thursday;
                    _scheduleBlock.Friday = _friday;
                    _scheduleBlock.Saturday = _saturday;
                    _scheduleBlock.Sunday = _sunday;
                    // The year is fixed and seconds are zeroed, so only month, day, hour and
                    // minute are kept. For example, StartMonth 3, StartDay 15 and a _startDate at
                    // 08:30 give month 3, day 15 at 08:30:00. The DateTime constructor throws for
                    // a month/day pair that does not exist in that year; IsValid has already
                    // checked the pair with IsValidDateCombination.
                    _scheduleBlock.StartDate = new DateTime(2012, _startMonth, _startDay, _startDate.Hour, _startDate.Minute, 0);
                    _scheduleBlock.EndDate = new DateTime(2012, _endMonth, _endDay, _endDate.Hour, _endDate.Minute, 0);
                }
                else
                {
                    // An unconfigured block is reset to no days, an empty output bit and identical
                    // fixed start and end dates, discarding whatever was edited.
                    _scheduleBlock.Monday = _scheduleBlock.Tuesday = _scheduleBlock.Wednesday = _scheduleBlock.Thursday = _scheduleBlock.Friday = _scheduleBlock.Saturday = _scheduleBlock.Sunday = false;
                    _scheduleBlock.OutputBit = string.Empty;
                    _scheduleBlock.StartDate = _scheduleBlock.EndDate = new DateTime(2012, 1, 1, 0, 0, 0);
                }

                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// The new list holds the edited OutputBit, or nothing when unconfigured. The old list
        /// holds the bit currently stored in the block. Both lists go with this object's address to
        /// UpdateUsageOfUsedObjects. Changing the bit passes [new] and [old]; deconfiguring passes
        /// [] and [old].
        /// </summary>
        private void UpdateUsages()
        {
            var newAssociatedOutputBits = Configured ? new ObservableCollection<string>() { OutputBit } : new ObservableCollection<string>();
            var oldAssociatedOutputBits = new ObservableCollection<string>() { _scheduleBlock.OutputBit };
            SoMachineBasicContext.Instance.PlcObjects.UpdateUsageOfUsedObjects(newAssociatedOutputBits, oldAssociatedOutputBits,
                        BaseObject.Address);
        }

        /// <summary>
        /// Restores every field from the block, discarding unsaved edits.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Configured = _scheduleBlock.Configured;
            OutputBit = _scheduleBlock.OutputBit;
            // The month and day fields are set directly and notified after StartDate, so each name
            // is raised once with the restored pair already in place.
            _startMonth = _scheduleBlock.StartDate.Month;
            _startDay = _scheduleBlock.StartDate.Day;
            StartDate = _scheduleBlock.StartDate;
            OnPropertyChanged(StartMonthPropertyName);
            OnPropertyChanged(StartDayPropertyName);

            _endMonth = _scheduleBlock.EndDate.Month;
            _endDay = _scheduleBlock.EndDate.Day;
            EndDate = _scheduleBlock.EndDate;
            OnPropertyChanged(EndMonthPropertyName);
            OnPropertyChanged(EndDayPropertyName);

            Monday = _scheduleBlock.Monday;
            Tuesday = _scheduleBlock.Tuesday;
            Wednesday = _scheduleBlock.Wednesday;
            Thursday = _scheduleBlock.Thursday;
            Friday = _scheduleBlock.Friday;
            Saturday = _scheduleBlock.Saturday;
            Sunday = _scheduleBlock.Sunday;

            base.CleanCurrentViewModel();
        }

        #endregion
    }
}
