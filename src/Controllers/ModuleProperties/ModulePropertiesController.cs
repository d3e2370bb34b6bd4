/*
 * Hosts the project properties pages. It builds one view model per section of the current
 * project's GlobalProperties, and its Apply and Cancel commands act on whichever page is set as
 * CurrentPropertiesViewModel. Apply first asks for the project password when the project
 * protection page is applied on a locked project, then saves and reruns global property
 * validation. Cancel reloads the page from the model. Disposing releases the validation service.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties
{
    public class ModulePropertiesController : BaseController<IModulePropertiesView>
    {
        #region IDirtyViewModel View Model

        /// <summary>
        /// While this is null, both commands report that they cannot execute, and their Execute
        /// methods do nothing.
        /// </summary>
        public IDirtyViewModel CurrentPropertiesViewModel { get; set; }

        #endregion

        #region Private Fields

        private readonly IGlobalPropertiesErrorManagementService _globalPropertiesErrorManagementService;
        private readonly UserInformationsViewModel _userInformationsViewModel;
        private readonly CompanyInformationsViewModel _companyInformationsViewModel;
        private readonly ProjectInformationsViewModel _projectInformationsViewModel;
        private readonly ProjectProtectionViewModel _projectProtectionViewModel;
        private readonly ApplicationProtectionViewModel _applicationProtectionViewModel;

        #endregion

        #region Properties

        public UserInformationsViewModel UserInformationsViewModel
        {
            get
            {
                return _userInformationsViewModel;
            }
        }

        public CompanyInformationsViewModel CompanyInformationsViewModel
        {
            get
            {
                return _companyInformationsViewModel;
            }
        }

        public ProjectInformationsViewModel ProjectInformationsViewModel
        {
            get
            {
                return _projectInformationsViewModel;
            }
        }

        public ProjectProtectionViewModel ProjectProtectionViewModel
        {
            get
            {
                return _projectProtectionViewModel;
            }
        }

        public ApplicationProtectionViewModel ApplicationProtectionViewModel
        {
            get
            {
                return _applicationProtectionViewModel;
            }
        }

        #endregion

        #region Constructor

        public ModulePropertiesController()
        {
            _userInformationsViewModel = new UserInformationsViewModel(CurrentProject.GlobalProperties.UserInformations);
            _companyInformationsViewModel = new CompanyInformationsViewModel(CurrentProject.GlobalProperties.CompanyInformations);
            _projectInformationsViewModel = new ProjectInformationsViewModel(CurrentProject.GlobalProperties.ProjectInformations);
            // The project protection page also receives the application protection settings,
            // alongside its own.
            _projectProtectionViewModel = new ProjectProtectionViewModel(CurrentProject.GlobalProperties.ProjectProtection, CurrentProject.GlobalProperties.ApplicationProtection);
            _applicationProtectionViewModel = new ApplicationProtectionViewModel(CurrentProject.GlobalProperties.ApplicationProtection);

            // The service receives this controller and is created after all the view models.
            _globalPropertiesErrorManagementService = new GlobalPropertiesErrorManagementService(this);
        }

        #endregion

        #region Execute Commands

        /// <summary>
        /// Returns early when there is no current page or it has no unsaved changes. There are
        /// three save paths: project protection, which is gated by the password; application
        /// protection; and every other page.
        /// </summary>
        public void ApplyCommandExecute()
        {
            if (CurrentPropertiesViewModel == null || !CurrentPropertiesViewModel.DeepDirty)
            {
                return;
            }

            var projectProtectionViewModel = CurrentPropertiesViewModel as ProjectProtectionViewModel;
            if (projectProtectionViewModel != null)
            {
                // A failed or cancelled password check aborts without saving or validating.
                if (!AskPasswordIfNeeded())
                {
                    return;
                }

                CurrentPropertiesViewModel.SaveCurrentViewModel();
            }

            var applicationProtectionViewModel = CurrentPropertiesViewModel as ApplicationProtectionViewModel;
            if (applicationProtectionViewModel != null)
            {
                CurrentPropertiesViewModel.SaveCurrentViewModel();
            }

            if (applicationProtectionViewModel == null && projectProtectionViewModel == null)
            {
                CurrentPropertiesViewModel.SaveCurrentViewModel();
            }
            
            // Runs after any save that reaches this point, including one on a page that was not a
            // protection page.
            _globalPropertiesErrorManagementService.DoValidation();
        }

        public bool ApplyCommandCanExecute()
        {
            // Unlike Cancel, Apply also needs the page to be valid.
            return CurrentPropertiesViewModel != null && CurrentPropertiesViewModel.DeepDirty && CurrentPropertiesViewModel.IsValid;
        }

        public void CancelCommandExecute()
        {
            if (CurrentPropertiesViewModel != null && CurrentPropertiesViewModel.DeepDirty)
            {
                CurrentPropertiesViewModel.CleanCurrentViewModel();
            }
        }

        public bool CancelCommandCanExecute()
        {
            return CurrentPropertiesViewModel != null && CurrentPropertiesViewModel.DeepDirty;
        }

        /// <summary>
        /// Returns true when the project is not password locked and false when no view is attached.
        /// Otherwise, returns the view's AskPassword result, passing a check that compares the
        /// entry with the stored project password, honouring its CheckCase flag.
        /// </summary>
        private bool AskPasswordIfNeeded()
        {
            if (CurrentProject.IsPasswordLocked)
            {
                if (AttachedView == null)
                {
                    return false;
                }

                return AttachedView.AskPassword(
                   PasswordType.ProjectPassword,
                   password =>
                   {
                       ProjectProtection projectProtection = CurrentProject.GlobalProperties.ProjectProtection;
                       return SStringHelper.IsSame(projectProtection.Password, password, projectProtection.CheckCase);
                   });
            }

            return true;
        }

        #endregion

        #region Unsubscribing

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; the validation service is released only on
            // explicit disposal.
            base.Dispose(disposing);
            if (disposing)
            {
                _globalPropertiesErrorManagementService.Dispose();
            }
        }

        #endregion
    }
}
