/*
 * Backs an editor grid of a device's digital inputs: the constructor wraps each input in a
 * DiscretInputViewModel, subscribes to its events and validates priorities once. Handlers then
 * keep rules across rows: at most one input holds RunStop, priority errors and symbol uniqueness
 * are rechecked on change, and switching deactivation to or from Event reassigns priorities. Apply
 * and cancel commands save or revert every dirty row, and apply then runs hardware and program
 * validation. UnsubscribeEvent detaches the handlers added in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public class DiscretInputController : BaseController<ICommonView>, IReleaseEvent
    {
        #region Fields

        private DiscretInputViewModel _selectedDataObjectVm;
        private readonly ObservableCollection<DiscretInputViewModel> _allDataObjectsVm;

        #endregion

        #region Public Properties

        public DeviceObject Source { get; private set; }

        /// <summary>
        /// Null when Source is not a ModuleExtensionObject, which makes the functional-mode flags
        /// below false.
        /// </summary>
        private ModuleExtensionObject ModuleExtensionObject
        {
            get { return (Source as ModuleExtensionObject); }
        }

        public ObservableCollection<DiscretInputViewModel> AllDataObjectsVm
        {
            get { return _allDataObjectsVm; }
        }

        // Used to configure datagrid list
        public DiscretInputViewModel SelectedDataObjectVm
        {
            get { return _selectedDataObjectVm; }
            set
            {
                _selectedDataObjectVm = value;
                RaisePropertyChanged("SelectedDataObjectVm");
            }
        }

        public bool IsBehindBusCoupler
        {
            get { return Source.IsBehindBusCoupler; }
        }

        public bool IsDIFilteringEnabled
        {
            // Editable only for a module extension in Input mode while the application context
            // allows functional mode edits; IsDIOLatchEnabled uses the same condition.
            get { return ModuleExtensionObject != null && (ModuleExtensionObject.DIOFunctionalMode == DIOFunctionalMode.Input && SoMachineBasicContext.Instance.ApplicationContext.CanEditFunctionalMode); }
        }


        public bool SupportDioFunctionalMode
        {
            get { return ModuleExtensionObject != null && ModuleExtensionObject.SupportDioFunctionalMode; }
        }


        public bool IsDIOLatchEnabled
        {
            get { return ModuleExtensionObject != null && (ModuleExtensionObject.DIOFunctionalMode == DIOFunctionalMode.Input && SoMachineBasicContext.Instance.ApplicationContext.CanEditFunctionalMode); }
        }

        #endregion

        #region CTOR

        public DiscretInputController(DeviceObject source)
            : base()
        {
            Source = source;
            _allDataObjectsVm = new ObservableCollection<DiscretInputViewModel>();

            // A null source leaves the collection empty, so both loops do nothing.
            if (source != null)
            {
                foreach (var di in source.DigitalInputs)
                {
                    var newVm = new DiscretInputViewModel(di);
                    newVm.PropertyChanged += OnDiscretInputViewModelPropertyChanged;
                    newVm.DeactivationChanging += OnDeactivationChanging;
                    _allDataObjectsVm.Add(newVm);
                }
            }

            foreach (var viewModel in _allDataObjectsVm)
            {
                // Runs once per input after all rows exist, so each check sees the full list
                // instead of the rows added so far.
                HighPriorityHelper.ValidateAllDiscretInputPriority(_allDataObjectsVm, viewModel.BaseObject.Index);
            }
        }

        #endregion

        #region Event Handlers
        private void OnDiscretInputViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as DiscretInputViewModel;

            if (vm != null)
            {
                var index = vm.BaseObject.Index;
                // RunStop is exclusive: turning it on for one input clears it on every other.
                // Those clears report RunStop as false, fall to the else branch, match neither
                // name and cause no further cascade.
                if (e.PropertyName.Equals("RunStop") && vm.RunStop)
                {
                    foreach (var objectVm in _allDataObjectsVm)
                    {
                        if (objectVm.BaseObject.Index != index)
                            objectVm.RunStop = false;
                    }
                }
                else
                {
                    // A priority error on one row revalidates all rows against that index; a
                    // symbol edit rechecks uniqueness across the whole list.
                    if (e.PropertyName.Equals("PriorityError"))
                        HighPriorityHelper.ValidateAllDiscretInputPriority(_allDataObjectsVm, index);
                    else if (e.PropertyName.Equals("Symbol"))
                        SymbolValidationHelper.RefreshSymbolUnicity<DiscretInput>(_allDataObjectsVm);
                }
                
            }
        }
      
        private void OnDeactivationChanging(object sender, PropertyChangingCancelEventArgs e)
        {
            var vm = sender as DiscretInputViewModel;

            if (vm != null)
            {
                var index = vm.BaseObject.Index;
                // Read here because this runs while the deactivation is changing, so the view
                // model still holds the old value.
                var oldDeactivationValue = vm.Deactivation;
                TriggerEventTypeEnum newDeactivationValue;
                // An unparseable new value leaves the priority untouched.
                if (Enum.TryParse(e.NewValue, out newDeactivationValue))
                {
                    if (newDeactivationValue == TriggerEventTypeEnum.Event)
                    {
                        // Switching to Event sets the fixed priority 7 whatever the row held
                        // before.
                        vm.Priority = 7;
                    }
                    else
                    {
                        if (oldDeactivationValue == TriggerEventTypeEnum.Event)
                        {
                            // Leaving Event takes the next free priority among the rows; a change
                            // between two non-Event values keeps the current priority.
                            vm.Priority = HighPriorityHelper.GetNextPriorityNumberAvailable(_allDataObjectsVm, index);
                        }
                    }
                }
            }
        }


        #endregion

        #region Commands

        protected void ApplyAllCommandExecute()
        {
            foreach (var objectVm in _allDataObjectsVm)
            {
                // Dirty but invalid rows are skipped rather than saved.
                if (objectVm.DeepDirty && objectVm.IsValid)
                {
                    objectVm.SaveCurrentViewModel();
                }
            }
            // Validation runs after saving so it sees the new input settings; it runs even when no
            // row was saved.
            ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
        }

        protected bool ApplyAllCommandCanExecute()
        {
            if (_allDataObjectsVm.Any(objectVm => objectVm.DeepDirty))
            {
                // With at least one dirty row, every row must be valid, unchanged ones included;
                // with none dirty, apply is disabled.
                return _allDataObjectsVm.All(objectVm => objectVm.IsValid);
            }
            return false;
        }

        protected void CancelAllCommandExecute()
        {
            foreach (var objectVm in _allDataObjectsVm)
            {
                if (objectVm.DeepDirty)
                {
                    // Only dirty rows are reverted; clean rows are left as they are.
                    objectVm.CleanCurrentViewModel();
                }
            }
        }

        protected bool CancelAllCommandCanExecute()
        {
            return _allDataObjectsVm.Any(objectVm => objectVm.DeepDirty);
        }

        #endregion

        #region Release Event

        public void UnsubscribeEvent()
        {
            Dispose(true);
            foreach (var objectVm in _allDataObjectsVm)
            {
                // Detaches both handlers added in the constructor before the view model releases
                // its own subscriptions, so a later change cannot reach this disposed controller.
                objectVm.DeactivationChanging -= OnDeactivationChanging;
                objectVm.PropertyChanged -= OnDiscretInputViewModelPropertyChanged;
                objectVm.UnsubscribeEvent();
            }
        }

        #endregion
    }
}
