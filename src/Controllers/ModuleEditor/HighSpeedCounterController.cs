/*
 * Builds one HighSpeedCounterViewModel per high speed counter of a device and keeps the counters
 * consistent with each other while they are edited. InitializeViewModel subscribes to each
 * counter, its advanced view model and its thresholds. When a threshold is added or changes type
 * or priority, priorities are re-validated through HighPriorityHelper. When a counter's main type
 * changes, its partner counter (index + 2, modulo 4) is enabled or restricted, also depending on
 * whether pulse train output 3 is a stepper. Apply and cancel commands save or clean dirty view
 * models. Paste loads clipboard data into the selected counter's model, then tears down and
 * rebuilds every view model. ResetViewModel must undo exactly the subscriptions made in
 * InitializeViewModel and OnThresholdsCollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using UserNotification = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Hardware controller for the high speed counter editor; HighSpeedCounterCopyPaste is the
    /// clipboard payload type used by the copy and paste commands.
    /// </summary>
    public class HighSpeedCounterController : HardwareController<HighSpeedCounterCopyPaste>, IReleaseEvent
    {
        #region Properties

        /// <summary>
        /// Device that supplies the counters and pulse train outputs. When it is null, the
        /// constructor leaves both lists empty and builds no view models.
        /// </summary>
        private readonly DeviceObject _source;
        private readonly ObservableCollection<HighSpeedCounterViewModel> _allDataObjectsVm;
        /// <summary>
        /// Snapshot of the device's pulse train outputs taken at construction.
        /// UpdateRelatedHighSpeedCounterViewModel reads it to find whether output 3 is in Stepper
        /// mode.
        /// </summary>
        private readonly List<PulseTrainOutput> _ptoObjects;   // specific to HSC Fast Frequency Measure
        /// <summary>
        /// Counter picked in the editor; the selected-item commands and copy/paste act on it, and
        /// it may be null.
        /// </summary>
        private HighSpeedCounterViewModel _selectedDataObjectVm;

        public ObservableCollection<HighSpeedCounterViewModel> AllDataObjectsVm
        {
            get
            {
                return _allDataObjectsVm;
            }
        }

        public HighSpeedCounterViewModel SelectedDataObjectVm
        {
            get
            {
                return _selectedDataObjectVm;
            }
            set
            {
                _selectedDataObjectVm = value;
                // The string must match the property name or bindings on the selection will not
                // refresh.
                RaisePropertyChanged("SelectedDataObjectVm");
            }
        }
        #endregion

        #region Constructor

        public HighSpeedCounterController(DeviceObject source)
        {
            this._source = source;
            this._allDataObjectsVm = new ObservableCollection<HighSpeedCounterViewModel>();

            this._ptoObjects = new List<PulseTrainOutput>();

            if (null != source)
            {
                // Outputs are copied before InitializeViewModel because
                // UpdateRelatedHighSpeedCounterViewModel, which it calls, reads _ptoObjects.
                this._ptoObjects.AddRange(source.PulseTrainOutputs);
                this.InitializeViewModel();
            }
        }

        #endregion

        #region Collection Changed Event

        /// <summary>
        /// Keeps handler subscriptions in step with a counter's threshold collection, so thresholds
        /// added later get the same handlers as those present at initialization. Removed thresholds
        /// are only unsubscribed. Added thresholds are also re-validated for priority.
        /// </summary>
        private void OnThresholdsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (null != e.OldItems)
            {
                foreach (ThresholdViewModel threshold in e.OldItems)
                {
                    threshold.PropertyChanged -= OnThresholdViewModelPropertyChanged;
                    threshold.DeactivationChanging -= OnDeactivationChanging;
                }
            }
            if (null != e.NewItems)
            {
                foreach (ThresholdViewModel threshold in e.NewItems)
                {
                    threshold.PropertyChanged += OnThresholdViewModelPropertyChanged;
                    threshold.DeactivationChanging += OnDeactivationChanging;

                    int index;
                    // The counter index comes from parsing the threshold's Address. If it does not
                    // parse, the threshold is subscribed but no priority validation runs.
                    if (
                        AddressParser.ExtractIndexFromVariable(
                            threshold.Address, out index))
                    {
                        HighPriorityHelper.ValidateAllHighSpeedCounterPriority(
                            _allDataObjectsVm, index, (int)threshold.Index);
                    }
                }
            }
        }

        #endregion

        #region Property Changed Event

        /// <summary>
        /// Only a Symbol change matters here. Uniqueness is refreshed across all counters because a
        /// rename can create or clear a duplicate on other rows.
        /// </summary>
        private void OnHighSpeedCounterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Symbol"))
            {
                SymbolValidationHelper.RefreshSymbolUnicity<HighSpeedCounter>(_allDataObjectsVm);
            }
        }

        /// <summary>
        /// A change of main type on one counter changes what its partner counter may do, so the
        /// partner is recomputed here. Other advanced properties are ignored.
        /// </summary>
        private void OnHscAdvancedViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HscAdvancedViewModel hscAdvancedViewModel = sender as HscAdvancedViewModel;

            if (null == hscAdvancedViewModel)
            {
                return;
            }

            if (e.PropertyName.Equals("ViewModelType"))
            {
                UpdateRelatedHighSpeedCounterViewModel(hscAdvancedViewModel.HighSpeedCounterViewModel);
            }
        }

        private void OnThresholdViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ThresholdViewModel thresholdViewModel = sender as ThresholdViewModel;
            if (null == thresholdViewModel)
            {
                return;
            }

            // Only these two property changes affect priority conflicts between thresholds. Other
            // threshold edits do not re-run validation.
            if (e.PropertyName.Equals("PriorityError") ||
                e.PropertyName.Equals("ThresholdType"))
            {
                int index;
                if (
                    AddressParser.ExtractIndexFromVariable(
                        thresholdViewModel.Address, out index))
                {
                    HighPriorityHelper.ValidateAllHighSpeedCounterPriority(
                        _allDataObjectsVm, index, (int)thresholdViewModel.Index);
                }
            }
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Runs while a threshold's type is about to change. e.NewValue is a string parsed into
        /// TriggerEventTypeEnum; if parsing fails, or the address gives no index, nothing happens.
        /// Moving to Deactivation forces Priority to 7. Moving away from Deactivation takes the
        /// next free priority from HighPriorityHelper. Any other transition leaves Priority as it
        /// is.
        /// </summary>
        private void OnDeactivationChanging(object sender, PropertyChangingCancelEventArgs e)
        {
            ThresholdViewModel thresholdViewModel = sender as ThresholdViewModel;
            int index;
            if ((null != thresholdViewModel) &&
                AddressParser.ExtractIndexFromVariable(
                    thresholdViewModel.Address, out index))
            {
                // The threshold's current type is taken as the value before the change.
                TriggerEventTypeEnum oldValue = thresholdViewModel.ThresholdType;
                TriggerEventTypeEnum newValue;
                if (Enum.TryParse(e.NewValue, out newValue))
                {
                    if (TriggerEventTypeEnum.Deactivation == newValue)
                    {
                        thresholdViewModel.Priority = 7;
                        return;
                    }

                    if (TriggerEventTypeEnum.Deactivation == oldValue)
                    {
                        thresholdViewModel.Priority =
                            HighPriorityHelper.GetNextPriorityNumberAvailable(
                                _allDataObjectsVm, index, (int)thresholdViewModel.Index);
                    }
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        private void InitializeViewModel()
        {
            // Initialize HighSpeedCounterViewModel collection with HighSpeedCounter
            // This action is performed with the function select
            foreach (HighSpeedCounterViewModel highSpeedCounterViewModel in
                _source.HighSpeedCounters.Select(
                    counter => new HighSpeedCounterViewModel(
                        counter, CurrentProject.HardwareConfiguration.Plc.Cpu.Reference)))
            {
                // The counter is added to the collection first so later lookups in
                // _allDataObjectsVm can find it.
                _allDataObjectsVm.Add(highSpeedCounterViewModel);

                // These subscriptions must match the unsubscriptions in ResetViewModel, or
                // handlers stay attached to discarded view models after a paste rebuild.
                highSpeedCounterViewModel.PropertyChanged += OnHighSpeedCounterViewModelPropertyChanged;
                highSpeedCounterViewModel.HscAdvancedViewModel.PropertyChanged += OnHscAdvancedViewModelPropertyChanged;

                // register the update of thresholdViewModels from the deletion or addition of thresholdViewModel
                highSpeedCounterViewModel.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds.CollectionChanged +=
                    OnThresholdsCollectionChanged;

                // register the threshold view models to their property changes and deactivation changes
                foreach (ThresholdViewModel thresholdViewModel in highSpeedCounterViewModel.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds)
                {
                    // Thresholds that already exist are not reported by CollectionChanged, so they
                    // are subscribed here directly.
                    thresholdViewModel.PropertyChanged += OnThresholdViewModelPropertyChanged;
                    thresholdViewModel.DeactivationChanging += OnDeactivationChanging;
                }
            }

            // fill object that come from model
            foreach (HighSpeedCounterViewModel highSpeedCounterViewModel in _allDataObjectsVm)
            {
                // Done in a separate pass after all counters are added, because the partner lookup
                // searches _allDataObjectsVm. Inside the first loop, a counter whose partner comes
                // later (for example 0 with partner 2) would find nothing.
                UpdateRelatedHighSpeedCounterViewModel(highSpeedCounterViewModel);
            }

            // update threshold Priority value fields for HSC0 and HSC1
            for (int index = 0; index < _allDataObjectsVm.Count(); index++)
            {
                // Validates priorities for threshold indices 0 and 1 of each counter, using the
                // counter's own Index rather than its position in the collection.
                HighPriorityHelper.ValidateAllHighSpeedCounterPriority(
                    _allDataObjectsVm, _allDataObjectsVm[index].BaseObject.Index, 0);
                HighPriorityHelper.ValidateAllHighSpeedCounterPriority(
                    _allDataObjectsVm, _allDataObjectsVm[index].BaseObject.Index, 1);
            }

            // update current view model
            foreach (HighSpeedCounterViewModel highSpeedCounterViewModel in _allDataObjectsVm)
            {
                // This is the same call CancelAllCommandExecute uses to discard edits. It runs
                // after the adjustments above, on every counter.
                highSpeedCounterViewModel.CleanCurrentViewModel();
            }
        }


        /// <summary>
        /// Applies this counter's settings to its partner, whose index is (Index + 2) % 4. First,
        /// if there are at least four pulse train outputs and output 3 is a stepper, counter 1
        /// loses the frequency meter and counter 3 is disabled. For counters 0 and 1, the partner
        /// is enabled only when this counter is Position or Counter, and counter 3 stays disabled
        /// while output 3 is a stepper. For counters 2 and 3, the partner's main types are disabled
        /// when this counter is Position.
        /// </summary>
        private void UpdateRelatedHighSpeedCounterViewModel(HighSpeedCounterViewModel highSpeedCounterViewModel)
        {
            HscAdvancedViewModel hscAdvancedViewModel = highSpeedCounterViewModel.HscAdvancedViewModel;

            var hsc = hscAdvancedViewModel.HighSpeedCounter;

            // With fewer than four outputs, the stepper check is skipped entirely, even if an
            // output with index 3 exists.
            if (_ptoObjects != null && _ptoObjects.Count >= 4)
            {
                PulseTrainOutput pto3 = _ptoObjects.FirstOrDefault(pto => pto.Index == 3);
                if ((pto3 != null) && (pto3.Type == PtoTypeEnum.Stepper))
                {
                    if (hsc.Index == 1)
                    {
                        hscAdvancedViewModel.FrequencyMeterEnabled = false;
                    }
                    else if (hsc.Index == 3)
                    {
                        hscAdvancedViewModel.IsEnable = false;
                    }
                }
            }

            // Index mapping, for example: 0 gives 2, 1 gives 3, 2 gives 0 and 3 gives 1. If no
            // counter has that index, the partner flags are left untouched.
            var currentViewModel =
                _allDataObjectsVm.FirstOrDefault(vm => vm.BaseObject.Index == ((highSpeedCounterViewModel.BaseObject.Index + 2) % 4));
            if (null == currentViewModel)
            {
                return;
            }

            var currentHscAdvancedViewModel = currentViewModel.HscAdvancedViewModel;

            if (hsc.Index == 0 || hsc.Index == 1)
            {
                // Traced for counter 1 in Counter mode with output 3 a stepper: the first part is
                // true, but the partner is index 3 and the stepper test holds, so IsEnable becomes
                // false. This matches the disabling done above.
                currentHscAdvancedViewModel.IsEnable =
                    (hscAdvancedViewModel.ViewModelType == HscViewModelTypeEnum.Position ||
                    hscAdvancedViewModel.ViewModelType == HscViewModelTypeEnum.Counter) &&
                    !(currentViewModel.BaseObject.Index == 3 && _ptoObjects != null && _ptoObjects.Count >= 4 &&
                    _ptoObjects.Any(pto => pto.Index == 3 && pto.Type == PtoTypeEnum.Stepper));
            }
            else
            {
                // Hsc2 and Hsc3
                currentHscAdvancedViewModel.AreMainTypesEnabled = (hscAdvancedViewModel.ViewModelType != HscViewModelTypeEnum.Position);
            }

            // The partner's flags are derived from this counter, so the partner is marked clean
            // after they are set.
            currentHscAdvancedViewModel.SetClean();
        }

        /// <summary>
        /// Resets the view model.
        /// </summary>
        private void ResetViewModel()
        {
            // Unregister all events of the HighSpeedCounterViewModel collection
            foreach (HighSpeedCounterViewModel highSpeedCounterViewModel in _allDataObjectsVm)
            {
                // Detaches every handler that InitializeViewModel or OnThresholdsCollectionChanged
                // attached. It must run before _allDataObjectsVm is cleared, because after that
                // the old view models can no longer be reached.
                foreach (ThresholdViewModel thresholdViewModel in highSpeedCounterViewModel.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds)
                {
                    thresholdViewModel.DeactivationChanging -= OnDeactivationChanging;
                    thresholdViewModel.PropertyChanged -= OnThresholdViewModelPropertyChanged;
                }
                highSpeedCounterViewModel.HscAdvancedViewModel.HscMainTypeViewModel.Thresholds.CollectionChanged -=
                    OnThresholdsCollectionChanged;

                highSpeedCounterViewModel.HscAdvancedViewModel.PropertyChanged -=
                    OnHscAdvancedViewModelPropertyChanged;

                highSpeedCounterViewModel.PropertyChanged -= OnHighSpeedCounterViewModelPropertyChanged;

                // Each counter view model also releases its own internal subscriptions.
                highSpeedCounterViewModel.UnsubscribeEvent();
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// Defines the method to be called when the ApplyAllCommand is invoked.
        /// </summary>
        protected void ApplyAllCommandExecute()
        {
            // Only counters that are both dirty and valid are saved. A dirty but invalid counter
            // stays dirty and keeps CancelAll available.
            foreach (HighSpeedCounterViewModel highSpeedCounterVm in _allDataObjectsVm.Where(hsc => hsc.DeepDirty && hsc.IsValid))
            {
                highSpeedCounterVm.SaveCurrentViewModel();
            }

            // Validation runs after the saves so it sees the applied state.
            RunValidation();
        }

        /// <summary>
        /// Defines the method that determines whether the ApplyAllCommand can be executed.
        /// </summary>
        protected bool ApplyAllCommandCanExecute()
        {
            // True when at least one counter has unsaved, valid changes.
            return (_allDataObjectsVm.Any(hsc => hsc.DeepDirty && hsc.IsValid));
        }

        /// <summary>
        /// Defines the method to be called when the CancelAllCommand is invoked.
        /// </summary>
        protected void CancelAllCommandExecute()
        {
            foreach (HighSpeedCounterViewModel highSpeedCounterVm in _allDataObjectsVm.Where(hsc => hsc.DeepDirty))
            {
                highSpeedCounterVm.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Defines the method that determines whether the CancelAllCommand can be executed.
        /// </summary>
        protected bool CancelAllCommandCanExecute()
        {
            // Any dirty counter, valid or not, makes cancel available. This also blocks copy/paste
            // through CopyPasteConfigurationCondition.
            return (_allDataObjectsVm.Any(hsc => hsc.DeepDirty));
        }

        /// <summary>
        /// Defines the method to be called when the ApplySelectedCommand is invoked.
        /// </summary>
        protected void ApplySelectedCommandExecute()
        {
            // Applying the selection saves every dirty, valid counter, not only the selected one.
            // Only the CanExecute check looks at the selection alone.
            this.ApplyAllCommandExecute();
        }

        /// <summary>
        /// Defines the method that determines whether the ApplySelectedCommand can be executed.
        /// </summary>
        protected bool ApplySelectedCommandCanExecute()
        {
            // Checks only the selected counter's advanced view model, so other dirty counters do
            // not enable this command.
            return (null != _selectedDataObjectVm) &&
                (null != _selectedDataObjectVm.HscAdvancedViewModel) &&
                (_selectedDataObjectVm.HscAdvancedViewModel.IsValid) &&
                (_selectedDataObjectVm.HscAdvancedViewModel.DeepDirty);
        }

        /// <summary>
        /// Defines the method to be called when the CancelSelectedCommand is invoked.
        /// </summary>
        protected void CancelSelectedCommandExecute()
        {
            // The whole selected counter view model is cleaned when its advanced part is dirty.
            if ((null != _selectedDataObjectVm.HscAdvancedViewModel) && (_selectedDataObjectVm.HscAdvancedViewModel.DeepDirty))
            {
                _selectedDataObjectVm.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Defines the method that determines whether the CancelSelectedCommand can be executed.
        /// </summary>
        protected bool CancelSelectedCommandCanExecute()
        {
            return (null != _selectedDataObjectVm) &&
                (null != _selectedDataObjectVm.HscAdvancedViewModel) &&
                (_selectedDataObjectVm.HscAdvancedViewModel.DeepDirty);
        }

        private bool CopyPasteConfigurationCondition()
        {
            // Copy and paste are offered only when no counter has pending edits and a counter with
            // a model is selected.
            return !this.CancelAllCommandCanExecute() && (null != SelectedDataObjectVm) && (null != SelectedDataObjectVm.BaseObject);
        }

        /// <summary>
        /// Defines the method that determines whether the CopyConfiguration can be executed.
        /// </summary>
        protected override bool CopyConfigurationCommandCanExecute()
        {
            if (!CopyPasteConfigurationCondition())
            {
                return false;
            }
            // Built only to let the base class decide; it pairs the selected model with the device
            // reference.
            HighSpeedCounterCopyPaste hscCopy = new HighSpeedCounterCopyPaste { HighSpeedCounter = SelectedDataObjectVm.BaseObject, Reference = _source.Reference };
            // A counter still in its default configuration cannot be copied.
            return !SelectedDataObjectVm.BaseObject.IsConfigurationByDefault() && base.CopyConfigurationCommandCanExecute(hscCopy);
        }

        /// <summary>
        /// Defines the method to be called when the CopyConfiguration command is invoked.
        /// </summary>
        protected override void CopyConfigurationCommandExecute()
        {
            HighSpeedCounterCopyPaste hscCopy = new HighSpeedCounterCopyPaste { HighSpeedCounter = SelectedDataObjectVm.BaseObject, Reference = _source.Reference };
            base.CopyConfigurationCommandExecute(hscCopy);
        }

        /// <summary>
        /// Defines the method that determines whether the PasteConfiguration can be executed.
        /// </summary>
        protected override bool PasteConfigurationCommandCanExecute()
        {
            if (!CopyPasteConfigurationCondition())
            {
                return false;
            }
            HighSpeedCounterCopyPaste hscCopy = new HighSpeedCounterCopyPaste { HighSpeedCounter = SelectedDataObjectVm.BaseObject, Reference = _source.Reference };
            // use '.IsEnable' instead of '.IsIdle' because HSC already used by another HSC can be parameter.
            return base.PasteConfigurationCommandCanExecute(hscCopy) && (this.SelectedDataObjectVm.HscAdvancedViewModel.IsEnable);
        }

        /// <summary>
        /// Defines the method to be called when the PasteConfiguration command is invoked.
        /// </summary>
        protected override void PasteConfigurationCommandExecute()
        {
            // The clipboard content is read as a clone, so the edits below change the clone's
            // counter before it is loaded.
            HighSpeedCounterCopyPaste hscCopy = ClipboardHelper.GetCloneXmlDataFromClipboard<HighSpeedCounterCopyPaste>();

            HighSpeedCounter hsc = hscCopy.HighSpeedCounter;

            // Check if needed, because we can copy-paste between two devices (ATV320 or TM241C24T)
            if (SelectedDataObjectVm.BaseObject.Index != hsc.Index)
            {
                // The pasted configuration must come from the same counter index. For example,
                // HSC1 data pasted onto HSC2 is refused with an error, and nothing is changed.
                AttachedView.Display(
                    string.Format(
                        LocalizationResources.PasteIncompatibleAddressIndexMessage,
                        hsc.Address),
                    LocalizationResources.dlgInvalidOperationTitle,
                    JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Error);
                return;
            }

            // The target's symbol and comment are saved before Load overwrites them, then restored
            // after loading.
            var customSymbol = new CustomSymbol
            {
                Comment = SelectedDataObjectVm.BaseObject.Comment,
                Symbol = SelectedDataObjectVm.BaseObject.Symbol
            };

            // Reflex output mappings are recomputed from this device's catalogue item, since the
            // clipboard data may come from another device. An output with no catalogue mapping
            // keeps the pasted MappingIndex.
            var deviceCat = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(_source.Reference);
            for (int id = 0; id < CatalogHelper.GetHscReflexOutputNumber(deviceCat, hsc.Index); id++)
            {
                var mappingIdx = CatalogHelper.GetHscReflexOutputMapping(deviceCat, hsc.Index, id);
                if (mappingIdx != null)
                {
                    hsc.ReflexOutputs[id].MappingIndex = (uint)mappingIdx;
                }
            }

            // Copies the adjusted pasted counter into the selected counter's model.
            SelectedDataObjectVm.BaseObject.Load(hsc);

            // clean subroutine numbers not existing for these products. Will be set by default
            foreach (var t in SelectedDataObjectVm.BaseObject.Thresholds)
            {
                t.SubroutineNumber = string.Empty;
                // Each threshold is marked deep clean after its subroutine number is emptied.
                t.SetDeepClean();
            }

            // restore symbol and comment
            SelectedDataObjectVm.BaseObject.LoadSymbolAndComment(customSymbol);

            // The selection is cleared because the selected view model is about to be discarded by
            // the rebuild.
            SelectedDataObjectVm = null;

            // update view model
            ResetViewModel();
            // Order matters: handlers are detached, the list is emptied, then view models are
            // rebuilt from _source, which now holds the pasted values.
            _allDataObjectsVm.Clear();
            InitializeViewModel();

            foreach (var vm in _allDataObjectsVm)
            {
                // Every rebuilt view model is saved, using the same call ApplyAllCommandExecute
                // uses for dirty, valid counters.
                vm.SaveCurrentViewModel();
            }

            // The collection instance does not change, but bindings are told to refresh after the
            // rebuild.
            RaisePropertyChanged("AllDataObjectsVm");

            // Validation runs last so it sees the pasted and saved state.
            this.RunValidation();
        }

        #endregion

        #region IControlCenterController implementation - Apply State

        /// <summary>
        /// Method that releases all the subscribed events.
        /// You need to ensure that the element is no longer capable of observing
        /// for any property to be changed before this method is called.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Disposes the base controller, then detaches every handler this controller attached
            // to its view models.
            this.Dispose(true);
            ResetViewModel();
        }
        #endregion
    }
}
