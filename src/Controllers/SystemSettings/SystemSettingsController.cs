/*
 * Holds the five settings pages as IDirtyViewModel instances, each created once in the
 * constructor, and routes Apply and Cancel to whichever one is current. Apply saves the current
 * page only when it has unsaved changes. Cancel reloads its stored values through
 * CleanCurrentViewModel.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    public class SystemSettingsController : BaseController<ISystemSettingsView>
    {
        /// <summary>
        /// These instances are kept for the controller's lifetime, so each page's unsaved state
        /// survives switching the current page.
        /// </summary>
        private readonly IDirtyViewModel _ladderEditorSettingsViewModel;
        private readonly IDirtyViewModel _generalSettingsViewModel;
        private readonly IDirtyViewModel _configurationSettingsViewModel;
        private readonly IDirtyViewModel _activationSettingsViewModel;
        private readonly IDirtyViewModel _smartCodingSettingsViewModel;

        /// <summary>
        /// The page that Apply and Cancel act on; while it is null, both commands are disabled and
        /// do nothing.
        /// </summary>
        public IDirtyViewModel CurrentSystemSettingsViewModel { get; set; }
        
        public IDirtyViewModel LadderEditorSettingsViewModel { get { return _ladderEditorSettingsViewModel; } }
        
        public IDirtyViewModel GeneralSettingsViewModel { get { return _generalSettingsViewModel; } }
        
        public IDirtyViewModel ConfigurationSettingsViewModel { get { return _configurationSettingsViewModel; } }
        
        public IDirtyViewModel ActivationSettingsViewModel { get { return _activationSettingsViewModel; } }
        
        public IDirtyViewModel SmartCodingSettingsViewModel { get { return _smartCodingSettingsViewModel; } }

        public SystemSettingsController()
        {
            _ladderEditorSettingsViewModel = new LadderEditorSettingsViewModel();
            _generalSettingsViewModel = new GeneralSettingsViewModel();
            _configurationSettingsViewModel = new ConfigurationSettingsViewModel();
            _activationSettingsViewModel = new ActivationSettingsViewModel();
            _smartCodingSettingsViewModel = new SmartCodingSettingsViewModel();
        }

        /// <summary>
        /// Validity is tested in ApplyCommandCanExecute, not here; this method saves any dirty
        /// current page.
        /// </summary>
        protected void ApplyCommandExecute()
        {
            if (CurrentSystemSettingsViewModel != null && CurrentSystemSettingsViewModel.DeepDirty)
            {
                CurrentSystemSettingsViewModel.SaveCurrentViewModel();
            }
        }

        protected bool ApplyCommandCanExecute()
        {
            // Apply needs unsaved changes and no validation error on the current page.
            return CurrentSystemSettingsViewModel != null && CurrentSystemSettingsViewModel.DeepDirty &&
                   CurrentSystemSettingsViewModel.IsValid;
        }

        protected void CancelCommandExecute()
        {
            if (CurrentSystemSettingsViewModel != null && CurrentSystemSettingsViewModel.DeepDirty)
            {
                CurrentSystemSettingsViewModel.CleanCurrentViewModel();
            }
        }

        protected bool CancelCommandCanExecute()
        {
            // Cancel needs only unsaved changes; validity does not matter because the stored
            // values are reloaded.
            return CurrentSystemSettingsViewModel != null && CurrentSystemSettingsViewModel.DeepDirty;
        }
    }
}
