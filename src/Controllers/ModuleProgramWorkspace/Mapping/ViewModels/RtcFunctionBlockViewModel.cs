/*
 * Edits the day, month, year, hours, minutes and seconds of an RTC function block as six integers
 * kept apart from the block. The constructor loads them from the block, and model change events
 * refresh the matching field. SaveCurrentViewModel copies all six back only when IsValid holds,
 * while VirtualizeCurrentFunctionBlock puts them on a clone instead. Validation treats day, month
 * and year as one date: base errors on those fields come first, then the day is compared with the
 * length of the month. IsEditableOnline returns true.
 */
using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class RtcFunctionBlockViewModel: FbConfigurationViewModelBase
    {
        #region Party public

        /// <summary>
        /// Gets or Set specific Fb.
        /// /!\ Type can be treat locally in subclass
        /// </summary>
        public RtcFunctionBlock Rtc { get { return AssociatedFunctionBlock as RtcFunctionBlock; } }

        /// <summary>
        /// Used to set a custom behavior
        /// </summary>
        public override bool IsEditableOnline{get { return true; }}

        #region Day
        private int _day;
        public int Day
        {
            get { return _day; }
            set
            {
                _day = value;
                // Each setter raises the block's own property name, the same names
                // OnModelPropertyChanged compares against.
                OnPropertyChanged(Rtc.Day.ValuePropertyName);

            }
        }
        #endregion

        #region Month
        private int _month;
        public int Month
        {
            get { return _month; }
            set
            {
                _month = value;
                OnPropertyChanged(Rtc.Month.ValuePropertyName);

            }
        }
        #endregion

        #region Year
        private int _year;
        public int Year
        {
            get { return _year; }
            set
            {
                _year = value;
                OnPropertyChanged(Rtc.Year.ValuePropertyName);

            }
        }
        #endregion

        #region Hours
        private int _hours;
        public int Hours
        {
            get { return _hours; }
            set
            {
                _hours = value;
                OnPropertyChanged(Rtc.Hours.ValuePropertyName);

            }
        }
        #endregion

        #region Minutes
        private int _minutes;
        public int Minutes
        {
            get { return _minutes; }
            set
            {
                _minutes = value;
                OnPropertyChanged(Rtc.Minutes.ValuePropertyName);

            }
        }
        #endregion

        #region Seconds
        private int _seconds;
        public int Seconds
        {
            get { return _seconds; }
            set
            {
                _seconds = value;
                OnPropertyChanged(Rtc.Seconds.ValuePropertyName);

            }
        }
        #endregion
        #endregion

        public RtcFunctionBlockViewModel(RtcFunctionBlock rtcFunctionBlock):base(rtcFunctionBlock)
        {
            // Without this load the six fields would start at zero instead of the block's values.
            CleanCurrentViewModel();
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // The clone receives the edits, so the stored block changes only through
            // SaveCurrentViewModel.
            var localRtc = (RtcFunctionBlock) ((RtcFunctionBlock) AssociatedFunctionBlock).Clone();
            localRtc.Day.Value = Day;
            localRtc.Month.Value = Month;
            localRtc.Year.Value = Year;
            localRtc.Hours.Value = Hours;
            localRtc.Minutes.Value = Minutes;
            localRtc.Seconds.Value = Seconds;
            return localRtc;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null) return;
            // At most one field is refreshed per event; a name that matches none of the six is
            // passed only to the base.
            if(e.PropertyName == Rtc.Day.ValuePropertyName)
                Day = Rtc.Day.Value;
            else if (e.PropertyName == Rtc.Month.ValuePropertyName)
                Month = Rtc.Month.Value;
            else if (e.PropertyName == Rtc.Year.ValuePropertyName)
                Year = Rtc.Year.Value;
            else if (e.PropertyName == Rtc.Hours.ValuePropertyName)
                Hours = Rtc.Hours.Value;
            else if (e.PropertyName == Rtc.Minutes.ValuePropertyName)
                Minutes = Rtc.Minutes.Value;
            else if (e.PropertyName == Rtc.Seconds.ValuePropertyName)
                Seconds = Rtc.Seconds.Value;

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Selected if user control is valid
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // A rejected save leaves all six block values and the base state untouched.
            if (!IsValid) return;
            Rtc.Day.Value = Day;
            Rtc.Month.Value = Month;
            Rtc.Year.Value = Year;
            Rtc.Hours.Value = Hours;
            Rtc.Minutes.Value = Minutes;
            Rtc.Seconds.Value = Seconds;
            base.SaveCurrentViewModel();
        }

        public override void CleanCurrentViewModel()
        {
            Day = Rtc.Day.Value;
            Month = Rtc.Month.Value;
            Year = Rtc.Year.Value;
            Hours = Rtc.Hours.Value;
            Minutes = Rtc.Minutes.Value;
            Seconds = Rtc.Seconds.Value;
            base.CleanCurrentViewModel();
        }

        #region Implementation of IDataErrorInfo
        /// <summary>
        /// The symbol error and the date error, so an impossible date makes the view model invalid.
        /// </summary>
        public override string Error
        {
            // Only the "Day" column is queried because Day, Month and Year share one case and
            // return the same message, so asking all three would repeat it.
            get { return base.Error + this["Day"]; }
        }

        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Day":
                    case "Month":
                    case "Year":
                        {
                            // DateTime.DaysInMonth throws ArgumentOutOfRangeException for a month
                            // outside 1 to 12 or a year outside 1 to 9999. For that reason any
                            // base error on the three fields is returned before it is called.
                            var context = base["Day"];
                            if (!String.IsNullOrEmpty(context)) return context;
                            context = base["Month"];
                            if (!String.IsNullOrEmpty(context)) return context;
                            context = base["Year"];
                            if (!String.IsNullOrEmpty(context)) return context;
                            // For month 4, DaysInMonth gives 30, so day 31 returns InvalideDate.
                            // For month 2 of a non-leap year it gives 28, so day 29 fails while
                            // day 28 passes.
                            if (Day > DateTime.DaysInMonth(Year,Month))
                                return LocalizationResources.InvalideDate;
                            break;
                        }
                    default:
                        // Hours, minutes, seconds and any other column use only the base checks.
                        return base[columnName];
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
