/*
 * Opens a project chosen on the commissioning start page and connects to it. SelectFileExecute
 * asks the view for a path, disconnects through ConnectionController, and offers to save a dirty
 * current project. It then reads the file's management-level data and protection state, and opens
 * the file. After that it either compiles and connects (a different project) or simply connects
 * again (the same project). Protection flags and compilation errors are written into
 * StartPageCommissioningVM for the view. Most paths go through ConnectionController, which only
 * the second constructor sets.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.StartPageCommissioning
{
    using System;
    using System.IO;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.Services;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
    using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.ServiceLocation;

    /// <summary>Define a start-page controller for the commissioning.
    /// </summary>
    public class StartPageCommissioningController : BaseController<IStartPageCommissioningView>
    {
        #region fields

        /// <summary>The _project persist service</summary>
        private readonly IProjectPersistence _projectPersistence;

        /// <summary>The _management level service</summary>
        private readonly IManagementLevelService _managementLevelService;

        #endregion

        #region properties
        /// <summary>Gets the start page commissioning view model.</summary>
        /// <value>The start page commissioning view model.</value>
        public StartPageCommissioningViewModel StartPageCommissioningVM
        {
            get;
            private set;
        }

        /// <summary>The connection controller.</summary>
        protected ConnectionController ConnectionController;
        #endregion

        /// <summary>Initializes a new instance of the <see cref="StartPageCommissioningController"/> class.</summary>
        public StartPageCommissioningController()
        {
            this.StartPageCommissioningVM = new StartPageCommissioningViewModel();
            // Both services are resolved from the global ServiceLocator, so they must be
            // registered before the controller is built.
            this._projectPersistence = ServiceLocator.Current.GetInstance<IProjectPersistence>();
            this._managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
        }

        /// <summary>Initializes a new instance of the <see cref="StartPageCommissioningController"/> class.</summary>
        /// <param name="connectionController">The connection controller.</param>
        public StartPageCommissioningController(ConnectionController connectionController)
            : this()
        {
            // The parameterless constructor runs first through this(), so the view model and
            // services already exist here.
            this.ConnectionController = connectionController;
        }

        #region Methods

        /// <summary>Selects the file execute.</summary>
        public void SelectFileExecute()
        {
            // A null path means nothing was chosen, and the method returns without changing any
            // state.
            var projectFilePath = this.AttachedView.GetProjectFilePath();
            if (projectFilePath == null)
            {
                return;
            }

            // These flags are set before loading starts, so they stay set even when an exception
            // below is caught.
            this.StartPageCommissioningVM.FilePath = projectFilePath;
            this.StartPageCommissioningVM.IsProjectLoaded = true;

            try
            {
                // Any live connection is closed first, then the user is offered a save of the
                // dirty current project, and only after that is the new file read.
                this.Disconnect();
                this.AskSaveCurrentProject();

                var rootFileInfoToUp = new FileInfo(projectFilePath);

                // A null result ends the method quietly: no project is opened and no message is
                // shown.
                var sourceInformations = this._projectPersistence.GetInfosFromProjectLoading(rootFileInfoToUp.FullName, this.CurrentProject.ReservedFile);

                if (sourceInformations != null)
                {
                    // May throw ManagementLevelException, which is handled by the first catch.
                    this._managementLevelService.Load(sourceInformations.Item2);

                    // Compares full paths with an ordinal, case-sensitive string comparison, taken
                    // before ProjectHelper.Open runs.
                    var isSameSelectedProject = rootFileInfoToUp.FullName.Equals(this.CurrentProject.FullName);

                    var projectProtection = this._projectPersistence.GetProjectProtection(rootFileInfoToUp.FullName, this.CurrentProject.ReservedFile);

                    if (projectProtection != null)
                    {
                        // Active marks the project as protected. CanView then splits it into
                        // view-and-download or download-only. If no protection info is returned,
                        // the flags keep their earlier values.
                        this.StartPageCommissioningVM.IsSelectedProjectProtected = projectProtection.Active;
                        this.StartPageCommissioningVM.IsViewDLProtected = projectProtection.Active && projectProtection.CanView;
                        this.StartPageCommissioningVM.IsDLOnlyProtected = projectProtection.Active && !projectProtection.CanView;
                    }

                    // The static helper is given the main view before Open is called on it.
                    ProjectHelper.AttachedView = this.ConnectionController.MainController.AttachedView;
                    ProjectHelper.Open(new FileInfo(rootFileInfoToUp.FullName));

                    if (!isSameSelectedProject)
                    {
                        // A different project is compiled while connecting. Its errors are then
                        // copied into the view model.
                        this.CompileAndReconnect();
                    }
                    else
                    {
                        this.ConnectionController.ConnectCommandExecute();
                        // FilePath is cleared only on the same-project path. A different project
                        // keeps its path shown.
                        this.StartPageCommissioningVM.FilePath = null;
                    }

                }
            }
            catch (ManagementLevelException ex)
            {
                // Only these two error types show a message. Any other ManagementLevelException is
                // caught and ignored.
                if (ex.ManagementLevelErrorType == ManagementLevelErrorType.WrongMatchVersion || ex.ManagementLevelErrorType == ManagementLevelErrorType.MissingProperties)
                {
                    var rootFileInfoToUp = new FileInfo(projectFilePath);
                    this.AttachedView.Display(string.Format(Resources.LocalizationResources.dlgMangementLevelNotExisting, rootFileInfoToUp.Name), Resources.LocalizationResources.Error, InformationLevel.Critical);
                }
            }
            catch (IOException)
            {
                this.AttachedView.WarnThatProjectOpenFail();
            }
        }

        /// <summary>Select file can execute.</summary>
        /// <returns>true if the command can be executed otherwise false</returns>
        public bool SelectFileCanExecute()
        {
            // File selection is disabled while an operation is running or the simulator is
            // launched.
            return !ApplicationContext.OperationInProgress && !ApplicationContext.IsSimuLaunched;
        }

        /// <summary>Asks the save current project.</summary>
        private void AskSaveCurrentProject()
        {
            // The current project is saved only if it has changes and the user confirms
            if (this.AskCloseProjectConfirmation(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.OpenDirtyProjectMsg))
            {
                this.ConnectionController.MainController.SaveExecute(null, false, false);
            }
        }

        /// <summary>Asks the close project confirmation.</summary>
        /// <param name="messageString">The message string.</param>
        /// <returns><c>true</c> in case the project is dirty and the user confirms the closing of the given project; <c>false</c> otherwise</returns>
        private bool AskCloseProjectConfirmation(string messageString)
        {
            // The user is asked only when the project has deep changes. A clean project returns
            // false, so nothing is saved.
            if (this.CurrentProject.IsDeepDirty())
            {
                var userResponse = this.AttachedView.ExecuteAndReturn(
                    m => m.Ask(messageString, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.WarningDialogTitle, InformationLevel.Question, QuestionResponses.Yes | QuestionResponses.No));

                // Focus goes back to the view after the dialog, whatever the answer.
                this.AttachedView.Focus();
                return userResponse == QuestionResponses.Yes;
            }

            return false;
        }

        /// <summary>Disconnects from the controller.</summary>
        private void Disconnect()
        {
            // Disconnects only when the connection controller allows it, so an idle connection is
            // left alone.
            if (this.ConnectionController.DisconnectCommandCanExecute())
            {
                this.ConnectionController.DisconnectCommandExecute(true, null);
            }
        }

        /// <summary>Compiles and reconnects.</summary>
        private void CompileAndReconnect()
        {
            if (this.ConnectionController.ConnectCommandCanExecute())
            {
                this.ConnectionController.ConnectAndCompileCommandExecute();

                // Add all compilation errors to the view model
                var debugService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
                // Errors are added to whatever the collection already holds, without clearing it
                // first. The view model's collection-changed handler then sets
                // HasCompilationErrors.
                this.StartPageCommissioningVM.CompilationErrors.AddRange(debugService.AllMessagesError);
            }
        }
        #endregion
    }
}
