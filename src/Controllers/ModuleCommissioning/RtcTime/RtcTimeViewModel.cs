/*
 * Holds the date, time and automatic or manual choice used when the controller's clock is set, and
 * keeps the derived PLC clock values up to date for bound views. The constructor subscribes to the
 * project's system word collection and replays the words already present, so that %SW50 to %SW53
 * get a PropertyChanged handler. It then seeds the PLC date and time with the current moment,
 * selects Auto and calls SetClean. A 500 ms timer re-raises PcTime, and any change on the four
 * watched words re-raises IsPlcTimeNotReadable and CurrentPlcTime.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Timers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.RtcTime
{
    /// <summary>
    /// Manage the RTC Time values.
    /// </summary>
    public class RtcTimeViewModel : DirtyViewModelBase
    {
        private bool _isEnabled;
        private DateTime _plcDate;
        private DateTime _plcTime;
        private AutomaticTypeEnum _isAuto;

        #region properties
        /// <summary>
        /// Indicate is the Widget must be enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // IsEnabled notifies through OnCleanPropertyChanged, unlike the editable values
                // below, and the equality check means RefreshEnabledFieldInVm setting true twice
                // raises only one notification.
                if (_isEnabled == value) return;
                _isEnabled = value;
                OnCleanPropertyChanged("IsEnabled");
            }
        }

        /// <summary>Time Automatic or manual.</summary>
        public AutomaticTypeEnum IsAuto
        {
            get
            {
                return _isAuto;
            }
            set
            {
                if (_isAuto == value) return;
                _isAuto = value;
                // The RtcTimeController's Retrieve*InBcd methods read PcTime when this is Auto and
                // PlcDate or PlcTime otherwise.
                OnPropertyChanged("IsAuto");
            }
        }

        /// <summary>Current PLC Date.</summary>
        public DateTime PlcDate
        {
            get
            {
                return _plcDate;
            }
            set
            {
                if (_plcDate == value) return;
                _plcDate = value;
                // Only the year, month and day of this value are read by the controller; PlcTime
                // supplies the hour, minute and second.
                OnPropertyChanged("PlcDate");
            }
        }

        /// <summary>Current PLC Time.</summary>
        public DateTime PlcTime
        {
            get
            {
                return _plcTime;
            }
            set
            {
                if (_plcTime == value) return;
                _plcTime = value;
                OnPropertyChanged("PlcTime");
            }
        }
        /// <summary>
        /// The simple date time format used in the PLC.
        /// </summary>
        public string CurrentPlcTime => PlcStatusHelper.GetDateTimeFromPlc();

        /// <summary>Current PC Time.</summary>
        public DateTime PcTime
        {
            get
            {
                // No value is stored: each read returns a fresh DateTime.Now, taken under the
                // shared static lock.
                lock (DateTimeLocker)
                {
                    return DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Get if the PLC time is not readable
        /// </summary>
        public bool IsPlcTimeNotReadable
        {
            get
            {
                // Returns true only when the %S50 object exists, its Value is non-null and that
                // value is true; a missing object or a null value gives false.
                MemoryBit isPlcTimeOk = (MemoryBit)SoMachineBasicContext.Instance.PlcObjects.GetPlcObject("%S50", true, true);
                return isPlcTimeOk != null && (isPlcTimeOk.Value != null && (bool)isPlcTimeOk.Value);
            }
        }
        #endregion

        #region "Constructor"
        /// <summary>
        /// Create a new instance of the RTC time ViewModel.
        /// Determine the last applicable SW for management these components.
        /// </summary>
        public RtcTimeViewModel()
        {
            // Words already present in the collection are hooked here; items added after
            // construction get their PropertyChanged hooked through the collection events.
            SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.SystemWords.CollectionChanged += SystemWordsCollectionChanged;
            SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.SystemWords.CollectionCleared += SystemWordsCollectionCleared;
            // CollectionChanged only reports later changes, so a copy of the current words is
            // passed as an Add event to hook the words present at construction.
            SystemWordsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<SystemWord>(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.SystemWords)));

            PlcTime = DateTime.Now;
            PlcDate = DateTime.Now;
            IsAuto = AutomaticTypeEnum.Auto;

            // The timer is kept only by this local and its Elapsed handler, and a
            // System.Timers.Timer raises Elapsed on a thread pool thread, so PcTime notifications
            // arrive from a background thread every 500 ms.
            var timer = new Timer(500);
            timer.Elapsed += (s, e) => OnPropertyChanged("PcTime");
            // Hook up the Elapsed event for the timer. 
            timer.Start();

            // This runs last so that the values seeded above are the starting state; the
            // controller's ApplyCommandCanExecute requires Dirty.
            SetClean();
        }

        private void SystemWordsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed words are unhooked before new ones are hooked, so on a Replace the old word
            // loses the handler and its replacement gains it. Words at any other address are
            // ignored.
            if (e.OldItems != null)
            {
                foreach (SystemWord SW in e.OldItems)
                {
                    switch (SW.Address)
                    {
                        case "%SW50":
                        case "%SW51":
                        case "%SW52":
                        case "%SW53":
                            SW.PropertyChanged -= OnSwChanged;
                            break;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (SystemWord SW in e.NewItems)
                {
                    switch (SW.Address)
                    {
                        case "%SW50":
                        case "%SW51":
                        case "%SW52":
                        case "%SW53":
                            SW.PropertyChanged += OnSwChanged;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing is reported by its own event, with the removed words in ClearedItems, so the
        /// same four addresses are unhooked here as well.
        /// </summary>
        private void SystemWordsCollectionCleared(object sender, NotifyCollectionClearedEventArgs<SystemWord> e)
        {
            foreach (var SW in e.ClearedItems)
            {
                switch (SW.Address)
                {
                    case "%SW50":
                    case "%SW51":
                    case "%SW52":
                    case "%SW53":
                        SW.PropertyChanged -= OnSwChanged;
                        break;
                }
            }
        }

        private void OnSwChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders that are not a SystemWord are ignored. Any property change on a watched word
            // refreshes both derived values, since neither of them stores state.
            var SW = sender as SystemWord;
            if (SW == null) return;
            switch (SW.Address)
            {
                case "%SW50":
                case "%SW51":
                case "%SW52":
                case "%SW53":
                    this.OnCleanPropertyChanged(nameof(IsPlcTimeNotReadable)); // to update binding

                    // CurrentPlcTime depends on some SW, hence we have to also update this binding.
                    this.OnCleanPropertyChanged(nameof(CurrentPlcTime));
                    break;
            }
        }

        /// <summary>
        /// Static, so every instance shares this one lock for PcTime reads.
        /// </summary>
        private static readonly object DateTimeLocker = new object();
        #endregion
    }
}
