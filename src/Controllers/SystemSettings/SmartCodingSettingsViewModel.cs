/*
 * View model for two smart-coding preferences, auto-completion and tooltip help, with dirty
 * tracking from DirtyViewModelBase. The constructor and CleanCurrentViewModel reload both flags
 * from UserDataHelper, while SaveCurrentViewModel writes them back. A save stores values and calls
 * SmartCodingAwaken on the workspace controller from the service locator only when a flag differs
 * from what is stored. Both the reload and the save end with SetClean.
 */
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    public class SmartCodingSettingsViewModel : DirtyViewModelBase, IDirtyViewModel
    {
        private bool _autoCompletionActivated;
        private bool _smartCodingTooltipActivated;

        public SmartCodingSettingsViewModel()
        {
            CleanCurrentViewModel();
        }

        public bool AutoCompletionActivated
        {
            get { return _autoCompletionActivated; }
            set
            {
                // The setter raises the change notification on every assignment, even when the
                // value is the same.
                _autoCompletionActivated = value;
                OnPropertyChanged("AutoCompletionActivated");
            }
        }

        public bool SmartCodingTooltipActivated
        {
            get { return _smartCodingTooltipActivated; }
            set
            {
                _smartCodingTooltipActivated = value;
                OnPropertyChanged("SmartCodingTooltipActivated");
            }
        }

        #region Members of IDirtyViewModel

        #region Members of IDirty

        /// <summary>
        /// There are no child view models, so deep dirtiness is just this view model's own Dirty
        /// flag.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        #endregion Members of IDirty

        public void SaveCurrentViewModel()
        {

            // Comparing against the stored values means an unchanged save skips both storage and
            // the workspace notification; if either flag differs, both are written.
            if (UserDataHelper.RetrieveSmartCodingAutoCompletion() != _autoCompletionActivated ||
                UserDataHelper.RetrieveSmartCodingTooltipHelper() != _smartCodingTooltipActivated)
            {
                UserDataHelper.StoreSmartCodingAutoCompletion(_autoCompletionActivated);
                UserDataHelper.StoreSmartCodingTooltipHelper(_smartCodingTooltipActivated);
                ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().SmartCodingAwaken();
            }
            SetClean();
        }

        public void CleanCurrentViewModel()
        {
            AutoCompletionActivated = UserDataHelper.RetrieveSmartCodingAutoCompletion();
            SmartCodingTooltipActivated = UserDataHelper.RetrieveSmartCodingTooltipHelper();
            // SetClean comes after both assignments, so a reload leaves the view model clean
            // whatever the setters did.
            SetClean();
        }

        public bool IsValid
        {
            // Any combination of the two flags is accepted.
            get { return true; }
        }

        #endregion Members of IDirtyViewModel
    }
}
