/*
 * Edits a working copy of a discrete output's configuration (usages, status flag and fallback
 * value) and writes it back to the model only on save. The constructor copies the model's usages
 * into a separate observable list and loads every edited value through CleanCurrentViewModel.
 * SaveCurrentViewModel writes the values back and stores the integer fallback as a bool. Switching
 * Status on adds the alarm usage, zeroes the fallback and raises StatusChanged; switching it off
 * removes that usage and turns fallback editing back on. Model and application-context events keep
 * derived flags such as IsStatusEnabled current, and UnsubscribeEvent detaches those handlers.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels
{
    #region References

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using Entities;
    using Entities.PLCObjects.IOObjects;

    #endregion

    public class DiscretOutputViewModel : ConfigurationViewModelBase<DiscretOutput>
    {
        /// <summary>
        /// Working copy of the model's usage list; edits stay here until SaveCurrentViewModel hands
        /// them to the model.
        /// </summary>
        private readonly ObservableCollection<string> _usages;
        private bool _status;
        private int _fallbackValue;
        /// <summary>
        /// Raw flag, normally the inverse of Status; the IsFallBackValueEnabled getter applies
        /// further checks on top of it.
        /// </summary>
        private bool _isFallBackValueEnabled;

        public bool Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    if (_status)
                    {
                        // Fields are written directly, so the FallbackValue setter does not run
                        // and its change is announced with the others below.
                        _isFallBackValueEnabled = false;
                        _fallbackValue = 0;
                        InvokeStatusChanged();
                        // The Contains check keeps the alarm usage from being added twice; adding
                        // it raises CollectionChanged, which re-announces the usage-dependent
                        // properties.
                        if (!Usages.Contains(LocalizationResources.AlarmUsage))
                        {
                            Usages.Add(LocalizationResources.AlarmUsage);
                        }
                    }
                    else
                    {
                        _isFallBackValueEnabled = true;
                        if (Usages.Contains(LocalizationResources.AlarmUsage))
                        {
                            Usages.Remove(LocalizationResources.AlarmUsage);
                        }
                    }

                    // Notified after either branch, since all four values depend on the new
                    // status.
                    OnPropertyChanged("Status");
                    OnPropertyChanged("FallbackValue");
                    OnPropertyChanged("IsFallBackValueEnabled");
                    OnPropertyChanged("IsStatusEnabled");
                }
            }
        }

        public int FallbackValue
        {
            get { return _fallbackValue; }
            set
            {
                if (_fallbackValue != value)
                {
                    _fallbackValue = value;
                    OnPropertyChanged("FallbackValue");
                }
            }
        }

        public bool IsFallBackValueEnabled
        {
            get
            {
                // True only when status is off, no usage starts with "%PTO" or "%FREQGEN", and
                // either the CPU does not maintain values on fallback or the project's management
                // level supports fallback on maintain. Example: with status off and usages
                // ["%PTO0"], the result is false.
                if (_isFallBackValueEnabled)
                {
                    if (!Usages.Any(
                        u => u.StartsWith("%PTO") || u.StartsWith("%FREQGEN")))
                    {
                        return !SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.CpuBehavior.MaintainOnFallback ||
                               JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsFallbackOnMaintain(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel);
                    }
                }

                return false;
            }
        }

        public ObservableCollection<string> Usages
        {
            get { return _usages; }
        }

        public bool Used
        {
            get { return Usages.Count > 0; }
        }

        public bool IsStatusEnabled
        {
            get
            {
                // Status can be toggled only on a fast output, while configuration is editable,
                // and either when status is already on or when the usages contain only the alarm
                // usage.
                return IsFastOutput && SoMachineBasicContext.Instance.ApplicationContext.CanEditConfiguration &&
                       (Status || IoUsageHelper.UsageContainsOnly(Usages, new List<string> { LocalizationResources.AlarmUsage }));
            }
        }

        public bool IsFastOutput
        {
            get
            {
                // Indexes 0 to 7 inclusive count as fast outputs, so an output at index 8 is not
                // one.
                return BaseObject.Index >= 0 && BaseObject.Index <= 7;
            }
        }

        public DiscretOutputViewModel(DiscretOutput io)
            : base(io)
        {
            // Attached whatever io is, so that IsStatusEnabled follows CanEditConfiguration; it is
            // detached in UnsubscribeEvent.
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;
            if (null != io)
            {
                // A deep copy, so that adding or removing usages here leaves the model's list
                // alone until save.
                _usages = DeepCopyHelper.DeepCopy(BaseObject.Usages);
                Usages.CollectionChanged += OnUsagesOnCollectionChanged;
                BaseObject.PropertyChanged += ModelPropertyChanged;
            }
            else
            {
                _usages = new ObservableCollection<string>();
            }
            CleanCurrentViewModel();
        }

        private void OnUsagesOnCollectionChanged(object s, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("IsStatusEnabled");
            OnPropertyChanged("Usages");
            OnPropertyChanged("Used");
            // IsFallBackValueEnabled depends on the usage prefixes, so any change to the list must
            // refresh it.
            OnCleanPropertyChanged("IsFallBackValueEnabled");
        }

        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "CanEditConfiguration")
            {
                OnCleanPropertyChanged("IsStatusEnabled");
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // FallbackValue must be 0 or 1; a value of 2 returns the range message formatted
                // with 0 and 1. Other columns fall through to the base validation, and a null base
                // result becomes an empty string.
                switch (columnName)
                {
                    case "FallbackValue":
                        if (FallbackValue != 0 && FallbackValue != 1)
                        {
                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 1);
                        }
                        break;
                }

                if(!string.IsNullOrEmpty(base[columnName]))
                {
                    return base[columnName];
                }

                return string.Empty;
            }
        }

        public override string Error
        {
            get
            {
                // Adding the fallback check to the base error makes IsValid false whenever the
                // fallback is out of range.
                return base.Error + this["FallbackValue"];
            }
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The dirty state is captured before the model's values are applied. If the view model
            // was clean beforehand, it is cleaned again afterwards, so a change that starts in the
            // model does not count as an unsaved edit.
            bool isDeepDirty = DeepDirty;

            switch (e.PropertyName)
            {
                case "Status":
                    // Going through the Status setter repeats its alarm-usage and fallback side
                    // effects; the raw fallback flag is then set again from the model.
                    Status = BaseObject.Status;

                    _isFallBackValueEnabled = !BaseObject.Status;
                    break;

                case "Usages":
                    // The copy is refilled in place rather than replaced, so the CollectionChanged
                    // subscription stays attached.
                    Usages.Clear();
                    foreach (string usage in BaseObject.Usages)
                    {
                        Usages.Add(usage);
                    }
                    break;
            }

            if (!isDeepDirty)
            {
                SetClean();
            }
        }

        public event StatusChangedEventHandler StatusChanged;

        public void InvokeStatusChanged()
        {
            // A local copy of the delegate, so that a handler removed after the null check cannot
            // cause a null invocation.
            var copy = StatusChanged;
            if (copy != null)
            {
                copy(this);
            }
        }

        public override void SaveCurrentViewModel()
        {
            BaseObject.ReplaceUsages(Usages);
            BaseObject.Status = Status;
            // A fallback of 1 is stored as true and 0 as false.
            BaseObject.FallbackValue = (FallbackValue == 1);
            base.SaveCurrentViewModel();
            SetClean();
        }

        public override void CleanCurrentViewModel()
        {
            // Reloads everything from the model and throws away unsaved edits; the Status setter
            // may then add or remove the alarm usage to match the model's status.
            Usages.Clear();
            foreach (string usage in BaseObject.Usages)
            {
                Usages.Add(usage);
            }
            Status = BaseObject.Status;

            // Set after the Status setter has run, so the model's status decides the raw flag.
            _isFallBackValueEnabled = !BaseObject.Status;
            FallbackValue = (BaseObject.FallbackValue) ? 1 : 0;
            base.CleanCurrentViewModel();
            SetClean();
        }

        public override bool IsValid
        {
            get { return string.IsNullOrEmpty(Error); }
        }

        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;
            // The collection and model handlers were attached only when the view model was built
            // with a model.
            if (null != BaseObject)
            {
                Usages.CollectionChanged -= OnUsagesOnCollectionChanged;
                BaseObject.PropertyChanged -= ModelPropertyChanged;
            }
        }
    }
}
