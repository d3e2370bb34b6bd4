/*
 * Wraps a DevicesViewModel and forwards dirty tracking, validation, saving, cleaning and event
 * release to it, adding only its own dirty flag. Error and IsValid come from the child's errors,
 * because this class reports no column errors of its own.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    public class ConnectionViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Properties

        private readonly DevicesViewModel _devicesViewModel;
        public DevicesViewModel DevicesViewModel
        {
            get { return _devicesViewModel; }
        }
        #endregion
        #region Constructor

        public ConnectionViewModel(GlobalProperties globalProperties)
        {
            _devicesViewModel = new DevicesViewModel(globalProperties);            
        }
        #endregion

        #region IDirtyViewModel Members

        /// <summary>
        /// Unsaved changes are reported if either this object's own flag or the child's state is
        /// dirty.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty || _devicesViewModel.DeepDirty; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Does nothing when invalid, so an invalid unit id is never pushed to the global
        /// properties. This object's own dirty flag is left as it is.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                _devicesViewModel.SaveCurrentViewModel();
            }
        }

        public void CleanCurrentViewModel()
        {
            SetDeepClean();            
        }

        public bool IsValid
        {
            get { return (string.IsNullOrEmpty(Error) && _devicesViewModel.IsValid); }
        }
        /// <summary>
        /// Resets the child first, which reloads its unit id from the global properties and clears
        /// its lookup text, then clears this object's flag.
        /// </summary>
        public void SetDeepClean()
        {
            _devicesViewModel.CleanCurrentViewModel();
            SetClean();
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Every column returns an empty string, so Error reduces to the child's Error.
        /// </summary>
        public string this[string columnName]
        {
            get { return string.Empty; }
        }

        public string Error
        {
            get{return this[""] + DevicesViewModel.Error;}
        }
        #endregion

        public void UnsubscribeEvent()
        {
            _devicesViewModel.UnsubscribeEvent();
        }
    }
}
