/*
 * Edits a device's digital outputs and, when the device is a module extension, its hold-up time.
 * The constructor wraps each output in a view model and listens to two of its events. A symbol
 * change re-checks symbol uniqueness across the whole list. A status change clears Status on the
 * other outputs. The apply and cancel command pairs write pending edits back to the entities or
 * revert them, and UnsubscribeEvent detaches everything the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels;

using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public class DiscretOutputController : BaseController<ICommonView>, IReleaseEvent
    {
        /// <summary>
        /// This is null when Source is null or is not a ModuleExtensionObject, and then the hold-up
        /// time is never loaded or saved.
        /// </summary>
        private ModuleExtensionObject ModuleExtensionObject { get { return Source as ModuleExtensionObject; } }

        private DiscretOutputViewModel _selectedDataObjectVm;

        private readonly ObservableCollection<DiscretOutputViewModel> _allDataObjectsVm;
        public DeviceObject Source { get; private set; }

        public ObservableCollection<DiscretOutputViewModel> AllDataObjectsVm { get { return _allDataObjectsVm; } }

        public DiscretOutputViewModel SelectedDataObjectVm { get { return _selectedDataObjectVm; } set { _selectedDataObjectVm = value; RaisePropertyChanged("SelectedDataObjectVm"); } }

        /// <summary>
        /// Only the HoldupTime setter sets this flag; the constructor, apply and cancel clear it.
        /// It is what makes the hold-up time count as a pending edit.
        /// </summary>
        private bool _holdUpTimeDirty;

        private int _holdUpTime;

        /// <summary>
        /// Setting the value from anywhere, including a cancel, marks it dirty.
        /// </summary>
        public int HoldupTime { get { return _holdUpTime; } set { _holdUpTime = value; _holdUpTimeDirty = true; RaisePropertyChanged("HoldupTime"); } }
        /// <summary>
        /// True only for a module extension in Independent functional mode, and only when the
        /// application context allows functional mode editing.
        /// </summary>
        public bool IsHoldupTimeEnabled { get { return ModuleExtensionObject != null && ModuleExtensionObject.DIOFunctionalMode == DIOFunctionalMode.Independent && SoMachineBasicContext.Instance.ApplicationContext.CanEditFunctionalMode; } }

        public bool IsBehindBusCoupler { get { return Source.IsBehindBusCoupler; } }
        /// <summary>
        /// Only its Count is read here, and any entry disables ApplyAllCommandCanExecute.
        /// </summary>
        public HashSet<object> _objectsInError = new HashSet<object>();
        public DiscretOutputController(DeviceObject source)
        {
            Source = source;
            _allDataObjectsVm = new ObservableCollection<DiscretOutputViewModel>();
            if (ModuleExtensionObject != null)
            {
                // The constructor writes the backing field rather than the property, so loading
                // the stored value does not mark it dirty.
                _holdUpTime = ModuleExtensionObject.HoldupTime;
                _holdUpTimeDirty = false;
            }
            // A null source leaves the list empty, so every Any check below is false.
            if (source != null)
            {
                foreach (DiscretOutput discretOutput in source.DigitalOutputs)
                {
                    DiscretOutputViewModel viewModel = new DiscretOutputViewModel(discretOutput);
                    // These handlers are removed again in UnsubscribeEvent.
                    viewModel.PropertyChanged += OnDiscretOutputViewModelPropertyChanged;
                    viewModel.StatusChanged += DiscretOutputViewModelStatusChanged;
                    _allDataObjectsVm.Add(viewModel);
                }
            }
        }

        private void OnDiscretOutputViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The whole collection is passed in, so one renamed symbol is checked against every
            // other output.
            if (e.PropertyName.Equals("Symbol"))
            {
                SymbolValidationHelper.RefreshSymbolUnicity(_allDataObjectsVm);
            }
        }
        /// <summary>
        /// This clears Status on every output except the sender. For example, if output 2 raises
        /// the event while output 0 has Status set, output 0 is reset.
        /// </summary>
        private void DiscretOutputViewModelStatusChanged(object sender)
        {
            foreach (DiscretOutputViewModel viewModel in _allDataObjectsVm)
            {
                if (viewModel != sender && viewModel.Status)
                {
                    viewModel.Status = false;
                }
            }
        }

        /// <summary>
        /// Enabled only when something is pending, every output is valid (not just the dirty ones),
        /// and no error objects are recorded. If the hold-up time is clean and no output is
        /// deep-dirty, the result is false even when all outputs are valid.
        /// </summary>
        protected bool ApplyAllCommandCanExecute()
        {
            if (_holdUpTimeDirty || _allDataObjectsVm.Any(objectVm => objectVm.DeepDirty))
            {
                if (_allDataObjectsVm.All(objectVm => objectVm.IsValid))
                {
                    return _objectsInError.Count == 0;
                }
            }
            return false;
            
        }

        /// <summary>
        /// Saves the hold-up time and every valid output with pending edits, then checks the
        /// hardware and validates the program, as the input twin does.
        /// </summary>
        protected void ApplyAllCommandExecute()
        {
            // Without a module extension, the flag is still cleared below, so an edited value is
            // dropped.
            if (_holdUpTimeDirty && ModuleExtensionObject != null)
            {
                ModuleExtensionObject.HoldupTime = _holdUpTime;
            }

            _holdUpTimeDirty = false;
            foreach (DiscretOutputViewModel objectVm in _allDataObjectsVm)
            {
                // Each output is checked again, so an invalid output is not saved even if this
                // method is called without the can-execute check.
                if (objectVm.DeepDirty && objectVm.IsValid)
                {
                    objectVm.SaveCurrentViewModel();
                }
            }

            // These calls come after all saves, so the hardware check and the validation see the
            // final state.
            ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
        }

        protected void CancelAllCommandExecute()
        {
            if (_holdUpTimeDirty && ModuleExtensionObject != null)
            {
                // Assigning through the property notifies the view but also sets _holdUpTimeDirty
                // again, which is why the flag is cleared right after.
                HoldupTime = ModuleExtensionObject.HoldupTime;
            }

            _holdUpTimeDirty = false;
            foreach (DiscretOutputViewModel objectVm in _allDataObjectsVm)
            {
                if (objectVm.DeepDirty)
                {

                    objectVm.CleanCurrentViewModel();
                }
            }
        }

        /// <summary>
        /// Unlike apply, cancel is enabled by any pending edit, whether or not it is valid.
        /// </summary>
        protected bool CancelAllCommandCanExecute()
        {
            if (_holdUpTimeDirty)
            {
                return true;
            }

            return _allDataObjectsVm.Any(objectVm => objectVm.DeepDirty);
        }

        public void UnsubscribeEvent()
        {
            // Dispose(true) runs first. The loop then undoes the constructor's subscriptions and
            // lets each output view model release its own events.
            Dispose(true);
            foreach (DiscretOutputViewModel viewModel in _allDataObjectsVm)
            {
                viewModel.PropertyChanged -= OnDiscretOutputViewModelPropertyChanged;
                viewModel.StatusChanged -= DiscretOutputViewModelStatusChanged;
                viewModel.UnsubscribeEvent();
            }
        }


    }
}
