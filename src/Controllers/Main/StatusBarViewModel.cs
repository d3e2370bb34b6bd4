/*
 * Exposes connection state, controller state, scan time, stop reason, program status and the
 * untrusted-DLL flag as bindable properties for a status bar. Each value is read on demand from
 * the connection polling service, the shared context or the current project, and none is cached.
 * The constructor subscribes to those sources, and each handler turns a source change into change
 * notifications for the properties that depend on it. A fixed set of system-word addresses is
 * watched per project: handlers are detached from the old project's words when a new project
 * starts loading, then attached to the new project's words, its system-word collection and its
 * MAST task once loading finishes.
 */
using System.Collections.Specialized;
using System.Globalization;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main
{
    public class StatusBarViewModel : DirtyViewModelBase
    {
        #region Constructor
        /// <summary>
        /// Subscriptions to the polling service, the program status and the context are made once
        /// and are not removed here. System words and the MAST task are not watched until
        /// NewProjectLoaded is raised for the first time.
        /// </summary>
        public StatusBarViewModel()
        {
            ConnectionPollingService.Instance.PropertyChanged += ConnectionStatusChanged;
            SoMachineBasicContext.Instance.ApplicationContext.ProgramStatusChanged += OnProgramStatusChanged;
            SoMachineBasicContext.Instance.PropertyChanged += OnIsUnstrustedDllPropertyChanged;
            
            SoMachineBasicContext.Instance.CurrentProject.NewProjectLoading += (s, e) =>
            {
                // Detaches from whatever project CurrentProject refers to when loading starts, so
                // the words and MAST task of a replaced project stop raising notifications here.
                // Removing a handler that was never added has no effect.
                SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.SystemWords.CollectionChanged -= SystemWordsCollectionChanged;
                SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MastTask.PropertyChanged -= OnMastTaskPropertyChanged;
                
                foreach (var systemWord in SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.SystemWords)
                {
                    // Only the eight addresses also handled in OnSwChanged get a handler; all
                    // other system words are skipped.
                    switch (systemWord.Address)
                    {
                        case "%SW32":
                        case "%SW72":
                        case "%SW31":
                        case "%SW71":
                        case "%SW30":
                        case "%SW70":
                        case "%SW0":
                        case "%SW58":
                            systemWord.PropertyChanged -= OnSwChanged;
                            break;
                        default:
                            break;
                    }
                }
            };
           // Attaches to the newly loaded project. Pairing this with the loading handler keeps one
           // subscription per watched object across project switches.
           SoMachineBasicContext.Instance.CurrentProject.NewProjectLoaded += (s, e) =>
            {
                foreach (var systemWord in SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.SystemWords)
                {
                    switch (systemWord.Address)
                    {
                        case "%SW32":
                        case "%SW72":
                        case "%SW31":
                        case "%SW71":
                        case "%SW30":
                        case "%SW70":
                        case "%SW0":
                        case "%SW58":
                            systemWord.PropertyChanged += OnSwChanged;
                            break;
                        default:
                            break;

                    }
                }
                // The collection handler keeps the watched set in step when system words are added
                // or removed after the load.
                SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.SystemWords.CollectionChanged += SystemWordsCollectionChanged;
                SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MastTask.PropertyChanged += OnMastTaskPropertyChanged;                

            };
        }
        #endregion
        #region Public Properties
        public bool IsConnected
        {
            get
            {
                return ConnectionPollingService.Instance.IsConnected;
            }
        }

        public string ConnectionStatusString
        {
            get { return ConnectionPollingService.Instance.IsConnected ? LocalizationResources.OnlineStatus : LocalizationResources.OfflineStatus; }
        }

        public Entities.ProjectProperties.PlcStates ControllerStatus
        {
            get
            {
                return ConnectionPollingService.Instance.PlcState;
            }
        }

        public bool IsPlcRunning
        {
            get
            {
                return ControllerStatus == Entities.ProjectProperties.PlcStates.RUNNING;
            }
        }

        public bool IsPlcHalted
        {
            get
            {
                return ControllerStatus == Entities.ProjectProperties.PlcStates.HALTED;
            }
        }

        public bool IsPlcPowerLess
        {
            get
            {
                return ControllerStatus == Entities.ProjectProperties.PlcStates.POWERLESS;
            }
        }

        public string CurrentScanOrCycleTimeTooltip
        {
            get
            {
                // Periodic scan mode selects the cycle-time wording and any other mode selects the
                // scan-time wording. OnMastTaskPropertyChanged re-announces this property when the
                // mode flips.
                return SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MastTask.UsePeriodScanMode
                    ? LocalizationResources.CycleTimeCurrentTooltip
                    : LocalizationResources.ScanTimeCurrentTooltip;
            }
        }

        public string CurrentScan
        {
            get
            {
                // When offline this gives an empty string rather than a stale value. For example,
                // when connected with UsePeriodScanMode false, it formats ScanTimeMicroSeconds
                // with GetScanCurrent().
                return IsConnected ? GetCurrentScanTimeOrPeriodScanTime() : string.Empty;
            }
        }

        public string LastStoppedReason
        {
            get
            {
                // Reads from the PLC on every get; a null or empty reason is shown as
                // NoErrorMessage.
                var lastStoppedReason = PlcStatusHelper.GetLastStoppedReasonFromPlc();
                if (string.IsNullOrEmpty(lastStoppedReason))
                {
                    lastStoppedReason = LocalizationResources.NoErrorMessage;
                }
                return lastStoppedReason;
            }
        }

        public bool ProgramError
        {
            // True for either error level, critical or uncritical; ProgramWarning below makes the
            // same check for the two warning levels.
            get { return SoMachineBasicContext.Instance.ApplicationContext.ProgramStatus == JaldeMex.Automation.SoMachineBasic.Entities.Program.MessageLevel.ErrorUncritical || SoMachineBasicContext.Instance.ApplicationContext.ProgramStatus == JaldeMex.Automation.SoMachineBasic.Entities.Program.MessageLevel.ErrorCritical; }
        }

        public bool ProgramWarning
        {
            get { return SoMachineBasicContext.Instance.ApplicationContext.ProgramStatus == JaldeMex.Automation.SoMachineBasic.Entities.Program.MessageLevel.WarningUncritical || SoMachineBasicContext.Instance.ApplicationContext.ProgramStatus == JaldeMex.Automation.SoMachineBasic.Entities.Program.MessageLevel.WarningCritical; }
        }

        public string ProgramStatus
        {
            get
            {
                // Error is checked first, so an error status is never reported as a warning. Any
                // level other than the four error and warning levels maps to NoErrorStatus.
                if (ProgramError)
                {
                    return LocalizationResources.InErrorStatus;
                }
                if (ProgramWarning)
                {
                    return LocalizationResources.WarningStatus;
                }
                return LocalizationResources.NoErrorStatus;
            }
        }

        public bool IsUntrustedDll
        {
            get
            {
                return SoMachineBasicContext.Instance.IsUntrustedDll;
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Only two property names are acted on. A connection change refreshes the values that
        /// depend on being online, for example CurrentScan, which becomes empty when offline. A
        /// PlcState change refreshes the three state flags. LastStoppedReason is refreshed in both
        /// cases.
        /// </summary>
        void ConnectionStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsConnected":
                    OnCleanPropertyChanged("IsConnected");
                    OnCleanPropertyChanged("ConnectionStatusString");
                    OnCleanPropertyChanged("ControllerStatus");
                    OnCleanPropertyChanged("CurrentScan");
                    OnCleanPropertyChanged("LastStoppedReason");
                    break;
                case "PlcState":
                    OnCleanPropertyChanged("ControllerStatus");
                    OnCleanPropertyChanged("IsPlcRunning");
                    OnCleanPropertyChanged("IsPlcHalted");
                    OnCleanPropertyChanged("IsPlcPowerLess");
                    OnCleanPropertyChanged("LastStoppedReason");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The old and new lists are handled independently, so a Replace detaches the outgoing
        /// words and attaches the incoming ones. Each item is cast to SystemWord, so the collection
        /// must hold only that type.
        /// </summary>
        private void SystemWordsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (SystemWord systemWord in e.OldItems)
                {
                    switch (systemWord.Address)
                    {
                        case "%SW32":
                        case "%SW72":
                        case "%SW31":
                        case "%SW71":
                        case "%SW30":
                        case "%SW70":
                        case "%SW0":
                        case "%SW58":
                            systemWord.PropertyChanged -= OnSwChanged;
                            break;
                        default:
                            break;

                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (SystemWord systemWord in e.NewItems)
                {
                    switch (systemWord.Address)
                    {
                        case "%SW32":
                        case "%SW72":
                        case "%SW31":
                        case "%SW71":
                        case "%SW30":
                        case "%SW70":
                        case "%SW0":
                        case "%SW58":
                            systemWord.PropertyChanged += OnSwChanged;
                            break;
                        default:
                            break;

                    }
                }
            }

        }

        private void OnSwChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders that are not a SystemWord are ignored.
            var systemWord = sender as SystemWord;
            if (systemWord == null)
            {
                return;
            }
            // Reacts to a change of any property of the word, not one in particular. Each group of
            // addresses maps to one notified name; for example, a change on %SW30, %SW70 or %SW0
            // refreshes CurrentScan.
            switch (systemWord.Address)
            {

                case "%SW32":
                case "%SW72":
                    OnCleanPropertyChanged("MinimumScan");
                    break;
                case "%SW31":
                case "%SW71":
                    OnCleanPropertyChanged("MaximumScan");
                    break;
                case "%SW30":
                case "%SW70":
                case "%SW0":
                    OnCleanPropertyChanged("CurrentScan");
                    break;
                case "%SW58":
                    OnCleanPropertyChanged("LastStoppedReason");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The event arguments are not read; the three properties re-read ProgramStatus from the
        /// application context when the view asks for them.
        /// </summary>
        private void OnProgramStatusChanged(object sender, ProgramStatusEventArgs e)
        {
            OnCleanPropertyChanged("ProgramError");
            OnCleanPropertyChanged("ProgramWarning");
            OnCleanPropertyChanged("ProgramStatus");
        }

        private void OnMastTaskPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only UsePeriodScanMode is acted on, since it switches both the format of the scan
            // text and its tooltip.
            if(args.PropertyName == "UsePeriodScanMode")
            {
                OnCleanPropertyChanged("CurrentScan");
                OnCleanPropertyChanged("CurrentScanOrCycleTimeTooltip");
            }
        }

        /// <summary>
        /// Raised for every property change on the context without checking the property name. It
        /// calls OnPropertyChanged, whereas the other handlers call OnCleanPropertyChanged.
        /// </summary>
        private void OnIsUnstrustedDllPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("IsUntrustedDll");
        }

        /// <summary>
        /// Periodic mode shows the current cycle time in the milliseconds format; otherwise it
        /// shows the current scan time in the microseconds format. Both are formatted with the
        /// current culture.
        /// </summary>
        private string GetCurrentScanTimeOrPeriodScanTime()
        {
            if (SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MastTask.UsePeriodScanMode)// execute in periodic scanMode
            {
                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.PeriodicTimeMilliSeconds, PlcStatusHelper.GetCycleTimeCurrent());
            }

            return string.Format(CultureInfo.CurrentCulture, LocalizationResources.ScanTimeMicroSeconds, PlcStatusHelper.GetScanCurrent());
        }
        #endregion
    }
}
