/*
 * Edits one discrete input's configuration on a working copy, writing it back to the DiscretInput
 * model only on save. Usages is a list of usage labels that the Filtering, Deactivation, Latched
 * and RunStop setters keep in step by adding or removing their own label. The Is...Enabled
 * properties decide what may be edited from which labels are present, plus whether the application
 * context allows configuration edits, and any change to the list re-raises them. Model changes are
 * mirrored into the working copy without making a clean view model dirty, and UnsubscribeEvent
 * releases the model and application context handlers.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels
{
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

    public class DiscretInputViewModel : ConfigurationViewModelBase<DiscretInput>
    {
        /// <summary>
        /// Working copy of the model's usage labels. Setters and model changes edit it, and
        /// SaveCurrentViewModel hands it to ReplaceUsages.
        /// </summary>
        private readonly ObservableCollection<string> _usages;

        private Filterings _filtering;
        private DIFilterings _difiltering;
        private DILatch _diLatch;
        private TriggerEventTypeEnum _deactivation;
        private int _priority;
        private bool _latched;
        private bool _runStop;
        /// <summary>
        /// Message set from outside through PriorityError and returned by the indexer for the
        /// Priority column.
        /// </summary>
        private string _priorityError;

        /// <summary>
        /// Usages
        /// </summary>
        public ObservableCollection<string> Usages
        {
            get { return _usages; }
        }

        /// <summary>
        /// <c>true</c> if this IO is used by the application
        /// </summary>
        public bool Used
        {
            // The filtering label alone does not count as use. For example, {Filtering} gives
            // false, {Filtering, Event} gives true because the count is 2, {Latched} gives true,
            // and an empty list gives false.
            get { return Usages.Count > 1 || (Usages.Count > 0 && !Usages.Contains(LocalizationResources.FilteringUsage)); }
        }

        /// <summary>
        /// Filtering
        /// </summary>
        public Filterings Filtering
        {
            get { return _filtering; }
            set
            {
                if (_filtering != value)
                {

                    _filtering = value;

                    // Regular filtering drops the filtering label, while symmetric and asymmetric
                    // add it once; any other value leaves the labels unchanged.
                    if (value == Filterings.regular)
                    {
                        if (Usages.Contains(LocalizationResources.FilteringUsage))
                        {
                            Usages.Remove(LocalizationResources.FilteringUsage);
                        }
                    }
                    else if (value == Filterings.symmetric || value == Filterings.asymmetric)
                    {
                        if (!Usages.Contains(LocalizationResources.FilteringUsage))
                        {
                            Usages.Add(LocalizationResources.FilteringUsage);
                        }
                    }

                    OnPropertyChanged("Filtering");
                }
            }
        }

        /// <summary>
        /// DI filtering
        /// </summary>
        public DIFilterings DIFiltering
        {
            get { return _difiltering; }
            set
            {
                if (_difiltering != value)
                {
                    _difiltering = value;
                    OnPropertyChanged("DIFiltering");
                }
            }
        }

        /// <summary>
        /// DI latch
        /// </summary>
        public DILatch DILatch
        {
            get { return _diLatch; }
            set
            {
                if (_diLatch != value)
                {
                    _diLatch = value;
                    OnPropertyChanged("DILatch");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is filtering enabled
        /// </summary>
        public bool IsFilteringEnabled
        {
            get
            {
                // Editable only while UsageContainsOnly accepts the usages against the filtering,
                // run/stop and user-logic labels, and the application context allows configuration
                // edits.
                return (IoUsageHelper.UsageContainsOnly(Usages, new List<string> { LocalizationResources.FilteringUsage, LocalizationResources.RunStopUsage, LocalizationResources.UserLogicUsage }, null, true, false) && SoMachineBasicContext.Instance.ApplicationContext.CanEditConfiguration);
            }
        }

        /// <summary>
        /// Deactivation
        /// </summary>
        public TriggerEventTypeEnum Deactivation
        {
            get { return _deactivation; }
            set
            {
                if (_deactivation != value)
                {
                    // Listeners get the new and old values as strings before the field changes.
                    // The setter goes on regardless of what they do with the args.
                    if (DeactivationChanging != null)
                    {
                        DeactivationChanging(this, new PropertyChangingCancelEventArgs(value.ToString(), _deactivation.ToString()));
                    }

                    _deactivation = value;

                    // The value none removes the event label. Any other trigger adds it, and if
                    // the labels now block filtering, it forces Filtering to regular, which in
                    // turn drops the filtering label.
                    if (_deactivation == TriggerEventTypeEnum.none)
                    {
                        if (Usages.Contains(LocalizationResources.EventUsage))
                        {
                            Usages.Remove(LocalizationResources.EventUsage);
                        }
                    }
                    else
                    {
                        if (!Usages.Contains(LocalizationResources.EventUsage))
                        {
                            Usages.Add(LocalizationResources.EventUsage);
                        }

                        //Set filtering to regular if not usable
                        if (!IsFilteringEnabled)
                        {
                            Filtering = Filterings.regular;
                        }
                    }

                    OnPropertyChanged("Deactivation");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is deactivation enabled
        /// </summary>
        public bool IsDeactivationEnabled
        {
            get
            {
                // Deactivation also needs IsFastInput, on top of usages limited to the event and
                // user-logic labels and edit permission.
                return (IoUsageHelper.UsageContainsOnly(Usages, new List<string> { LocalizationResources.EventUsage, LocalizationResources.UserLogicUsage }, null, true, false) && IsFastInput && SoMachineBasicContext.Instance.ApplicationContext.CanEditConfiguration);
            }
        }


        /// <summary>
        /// Priority displayed in view
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            set
            {
                // There is no equality check, so each assignment raises PriorityError through
                // OnCleanPropertyChanged and Priority through OnPropertyChanged.
                _priority = value;
                OnCleanPropertyChanged("PriorityError");
                OnPropertyChanged("Priority");
            }
        }

        /// <summary>
        /// Latched
        /// </summary>
        public bool Latched
        {
            get { return _latched; }
            set
            {
                if (_latched != value)
                {
                    _latched = value;
                    // Adds or removes the latched label to match the new value. It then forces
                    // regular filtering when the updated labels no longer allow filtering.
                    if (_latched)
                    {
                        if (!Usages.Contains(LocalizationResources.LatchedUsage))
                        {
                            Usages.Add(LocalizationResources.LatchedUsage);
                        }
                    }
                    else
                    {
                        if (Usages.Contains(LocalizationResources.LatchedUsage))
                        {
                            Usages.Remove(LocalizationResources.LatchedUsage);
                        }
                    }

                    //Set filtering to regular if not usable
                    if (!IsFilteringEnabled)
                    {
                        Filtering = Filterings.regular;
                    }

                    OnPropertyChanged("Latched");
                }
            }
        }

        /// <summary>
        /// Is latch enabled
        /// </summary>
        public bool IsLatchEnabled
        {
            get
            {
                // Same pattern as IsDeactivationEnabled, but with the latched label in place of
                // the event label.
                return (IoUsageHelper.UsageContainsOnly(Usages, new List<string> { LocalizationResources.LatchedUsage, LocalizationResources.UserLogicUsage }, null, true, false) && IsFastInput && SoMachineBasicContext.Instance.ApplicationContext.CanEditConfiguration);
            }
        }

        /// <summary>
        /// RunStop
        /// </summary>
        public bool RunStop
        {
            get { return _runStop; }
            set
            {
                if (_runStop != value)
                {
                    _runStop = value;

                    if (_runStop)
                    {
                        if (!Usages.Contains(LocalizationResources.RunStopUsage))
                        {
                            Usages.Add(LocalizationResources.RunStopUsage);
                        }
                    }
                    else
                    {
                        if (Usages.Contains(LocalizationResources.RunStopUsage))
                        {
                            Usages.Remove(LocalizationResources.RunStopUsage);
                        }
                    }

                    OnPropertyChanged("RunStop");

                    // Raised in addition to the collection-change notifications, because the
                    // RunStop value itself feeds IsRunStopEnabled.
                    OnCleanPropertyChanged("IsRunStopEnabled");
                }
            }
        }

        /// <summary>
        /// Is run stop enabled
        /// </summary>
        public bool IsRunStopEnabled
        {
            get
            {
                // Without edit permission this is false, and while RunStop is on it is true.
                // Otherwise it depends on usages limited to the filtering, user-logic and run/stop
                // labels, checked with a different fourth argument from the other Is...Enabled
                // properties.
                return !SoMachineBasicContext.Instance.ApplicationContext.CanEditConfiguration
                    ? false
                    : !RunStop
                     ? IoUsageHelper.UsageContainsOnly(Usages, new List<string> { LocalizationResources.FilteringUsage, LocalizationResources.UserLogicUsage, LocalizationResources.RunStopUsage }, null, false, false) :
                     true;
            }
        }

        /// <summary>
        /// PriorityError
        /// </summary>
        public string PriorityError
        {
            // Write-only. Storing a message re-raises Priority through OnCleanPropertyChanged so
            // the Priority error can be read again from the indexer.
            set
            {
                _priorityError = value;
                OnCleanPropertyChanged("Priority");
            }
        }


        /// <summary>
        /// Raised when the deactivation is changing
        /// </summary>
        public event EventHandler<PropertyChangingCancelEventArgs> DeactivationChanging;

        public bool IsFastInput
        {
            // True only for channel indexes 2 through 5 inclusive, and it gates latch and
            // deactivation editing.
            get { return BaseObject.Index >= 2 && BaseObject.Index <= 5; }
        }

        #region constructors

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="io">IO</param>
        public DiscretInputViewModel(DiscretInput io)
            : base(io)
        {
            //Context changes
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;

            // With a null io the usages list starts empty and no model handlers are attached. The
            // application context handler above is attached either way.
            if (io != null)
            {
                _usages = io.Usages.DeepCopy();
                // From here on, every add, remove or clear on the working list refreshes the
                // notifications that depend on it.
                _usages.CollectionChanged += OnUsagesOnCollectionChanged;

                BaseObject.PropertyChanged += ModelPropertyChanged;
            }
            else
            {
                _usages = new ObservableCollection<string>();
            }
            // Loads every field from BaseObject. The setters it calls may add or remove labels,
            // and its trailing SetClean leaves construction in a clean state.
            CleanCurrentViewModel();
        }

        private void OnUsagesOnCollectionChanged(object s, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or clear re-raises every property computed from Usages, along with
            // DIFiltering and DILatch.
            OnPropertyChanged("IsLatchEnabled");
            OnPropertyChanged("IsRunStopEnabled");
            OnPropertyChanged("IsDeactivationEnabled");
            OnPropertyChanged("IsFilteringEnabled");

            OnPropertyChanged("Usages");
            OnPropertyChanged("Used");

            OnPropertyChanged("DIFiltering");
            OnPropertyChanged("DILatch");
        }

        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only CanEditConfiguration matters here, because all four Is...Enabled properties
            // depend on it.
            if (args.PropertyName == "CanEditConfiguration")
            {
                OnCleanPropertyChanged("IsLatchEnabled");
                OnCleanPropertyChanged("IsRunStopEnabled");
                OnCleanPropertyChanged("IsDeactivationEnabled");
                OnCleanPropertyChanged("IsFilteringEnabled");
            }
        }
        #endregion

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Records whether there were unsaved edits before mirroring the model change. If there
            // were none, SetClean afterwards keeps the mirrored change from counting as an edit.
            bool previousDirty = DeepDirty;
            // Property names not listed below are ignored.
            switch (e.PropertyName)
            {
                case "Usages":
                    // Rebuilds the working list from the model, and each Clear and Add goes
                    // through OnUsagesOnCollectionChanged.
                    Usages.Clear();
                    foreach (string usage in BaseObject.Usages)
                    {
                        Usages.Add(usage);
                    }
                    break;
                case "Priority":
                    Priority = BaseObject.Priority;
                    break;
                case "Filtering":
                    Filtering = BaseObject.Filtering;
                    break;
                case "Deactivation":
                    Deactivation = BaseObject.Deactivation;
                    break;
                case "Latched":
                    Latched = BaseObject.Latched;
                    break;
                case "RunStop":
                    RunStop = BaseObject.RunStop;
                    break;
                case "DIFiltering":
                    DIFiltering = BaseObject.DIFiltering;
                    break;
                case "DILatch":
                    DILatch = BaseObject.DILatch;
                    break;
            }
            if (!previousDirty)
            {
                SetClean();
            }
        }

        #region INotifyDataErrorInfo

        /// <summary>
        /// Indexer used in XAML
        /// </summary>
        /// <param name="columnName">Column name</param>
        /// <returns>Error message</returns>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Priority":
                        // Priority's error comes only from _priorityError. Every other column
                        // falls back to the base indexer, with a null or empty result returned as
                        // an empty string.
                        return _priorityError;
                    default:
                        return !string.IsNullOrEmpty(base[columnName]) ? base[columnName] : String.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the combinaison of all errors concatenated
        /// </summary>
        public override string Error
        {
            // Base errors followed by the Priority message, so IsValid fails when either one is
            // non-empty.
            get { return base.Error + this["Priority"]; }
        }
        #endregion

        #region implementation

        /// <summary>
        /// Save current view model to model
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // Usages are written first. With no deactivation trigger, the subroutine found by the
            // model's SubroutineNumber has its linked event removed when it is an EventPou, before
            // the remaining fields are copied.
            BaseObject.ReplaceUsages(Usages);

            if (Deactivation == TriggerEventTypeEnum.none)
            {
                var pce = SubroutineHelper.FindSubroutineByName(BaseObject.SubroutineNumber) as Entities.Program.Pou.EventPou;
                if (pce != null)
                {
                    SubroutineHelper.RemoveSubroutineLinkedEvent(pce);
                }
            }

            BaseObject.Filtering = Filtering;
            BaseObject.DIFiltering = DIFiltering;
            BaseObject.DILatch = DILatch;
            BaseObject.Priority = Priority;
            BaseObject.Deactivation = Deactivation;
            BaseObject.Latched = Latched;
            BaseObject.RunStop = RunStop;

            // The base save runs after this class's fields are written, and then the view model is
            // marked clean.
            base.SaveCurrentViewModel();
            SetClean();
        }

        /// <summary>
        /// Clean current view model (recover from model)
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Order matters here: usages are restored first, then the setters that add or remove
            // labels run. Filtering is set before Deactivation and Latched, so those setters can
            // replace the restored Filtering with regular when the labels block filtering.
            Usages.Clear();
            foreach (string usage in BaseObject.Usages)
            {
                Usages.Add(usage);
            }

            Filtering = BaseObject.Filtering;
            DIFiltering = BaseObject.DIFiltering;
            DILatch = BaseObject.DILatch;

            Priority = BaseObject.Priority;
            Deactivation = BaseObject.Deactivation;
            Latched = BaseObject.Latched;
            RunStop = BaseObject.RunStop;

            base.CleanCurrentViewModel();
            SetClean();
        }

        /// <summary>
        /// Is valid
        /// </summary>
        public override bool IsValid
        {
            get { return String.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Unsubscribe from models
        /// </summary>
        public override void UnsubscribeEvent()
        {
            // Detaches the handlers the constructor attached. The usages and model handlers are
            // removed only when a model exists, matching the constructor's null check.
            base.UnsubscribeEvent();
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;
            if (BaseObject != null)
            {
                Usages.CollectionChanged -= OnUsagesOnCollectionChanged;
                BaseObject.PropertyChanged -= ModelPropertyChanged;
            }
        }
        #endregion
    }
}
