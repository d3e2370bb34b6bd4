using System;

using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main
{
    /// <summary>
    /// Main window contract. It extends ICommonView, so every message, question and report call is
    /// also available here.
    /// </summary>
    public interface IMainView : ICommonView
    {
        /// <summary>
        /// Open the fileDialog that allow to select a file containing a SoMachine project
        /// and ask the filename
        /// </summary>
        /// <returns></returns>
        string GetProjectFilePath();

        /// <summary>
        /// Displays a message to warn the user that the project has been opened in BackUp version, because the origin version was in error, and gives the reason of this error.
        /// The user can decide to cancel the backup version opening.
        /// </summary>
        /// <param name="result">Result of the opening.</param>
        void WarnThatProjectOpenFail(OpenFileResult result);

        /// <summary>
        /// Displays a message dialog to ask the user to accept or deny to convert macro types : 3 types are not allowed for the conversion for Smartpanel and TMH. (update referencing table types and execution bit priority Low as Never and High as Always It force the user to have only 64 macros)
        /// The user can choose several allowed macro types.
        /// </summary>
        /// <param name="detectedTypes">Macro types detectes</param>
        MacroConversionFlag AskMacroTypesAllowedToBeConverted(MacroConversionFlag detectedTypes);

        /// <summary>
        /// Indicate if the current window is in Fullscreen or not on slave machines
        /// </summary>
        bool IsFullScreen
        {
            // Settable as well as readable, so a controller can switch full screen on or off, not
            // only query it.
            get;
            set;
        }
        
        #region File

        /// <summary>
        /// Open the fileDialog that allow to select a so project file and retreive the selected fileName.
        /// Return an empty string if no file or the cancel dialog
        /// </summary>
        /// <returns>a nonempty fileName if there is a selected file, else an empty string</returns>
        string GetOpenProjectFileFullName();

        /// <summary>
        /// Open the saveFileDialog that allow to create a project within the selected filename;
        /// /// Return an empty string if no file or the cancel dialog
        /// </summary>
        /// <returns></returns>
        string GetNewProjectFullName();

        /// <summary>
        /// Open the saveFileDialog that allow to create a project within to create a soCloud file;
        /// / Return an empty string if no file or the cancel dialog
        /// </summary>
        /// <returns></returns>
        string GetSoCloudFileFullName();

        /// <summary>
        /// Open the fileDialog that allow to select a so project file and retreive the selected fileName.
        /// Return an empty string if no file or the cancel dialog
        /// </summary>
        /// <returns></returns>
        string GetNewExampleFullName();

        /// <summary>
        /// Close current view and request the ShellState Commandbase to execute a gracefull ShutDown
        /// </summary>
        void ExitApplication(Boolean closeByExternalApplication = false);
        #endregion

        #region Global Project configuration tab
        /// <summary>
        /// Get the current type or task in the TaskSelector
        /// </summary>
        /// <returns></returns>
        string GetCurrentUserTask();

        /// <summary>
        /// Update The TaskSelector
        /// </summary>
        /// <param name="areItemsShowed"></param>
        void UpdateTaskSelectorItem(bool areItemsShowed, bool isXintuCpu);

        /// <summary>
        /// Set a Task that will be used for the views that follow
        /// </summary>
        /// <param name="userTaskId">receive a valid id for the task that should be returned</param>
        /// <returns>true if a valid task was sucessfully defined</returns>
        bool SetUserTask(string userTaskId);

        /// <summary>
        /// Navigates to hardware configuration tab.
        /// </summary>
        bool NavigateToHardwareConfigurationTab();

        /// <summary>
        /// Navigates to the Error window in Configuration tab.
        /// </summary>
        bool NavigateToConfigErrorWindow();

        /// <summary>
        /// Navigates to SerialLine configuration sub-windows.
        /// </summary>
        bool NavigateToConfigSerialLineWindow();

        /// <summary>
        /// Navigates to software configuration tab.
        /// </summary>
        bool NavigateToSoftwareConfigrationTab();

        /// <summary>
        /// Navigates to SoftwareManagementLevel tab.
        /// </summary>
        bool NavigateToSoftwareManagementLevelWindow();

        /// <summary>
        /// Navigates to Error window in SoftwareConfiguration tab.
        /// </summary>
        bool NavigateToSoftwareErrorWindow();

        /// <summary>
        /// Navigates to Error window in Display tab
        /// </summary>
        bool NavigateToDisplayErrorWindow();

        /// <summary>
        /// Navigates to commissioning tab.
        /// </summary>
        bool NavigateToCommissioningWindow();

        /// <summary>
        /// Navigates to the Connection sub-windows.
        /// </summary>
        bool NavigateToConnectionView();

        /// <summary>
        /// Navigates to the Search sub-windows.
        /// </summary>
        bool NavigateToSearchWindow();

        /// <summary>
        /// Navigates to the Trace sub-windows.
        /// </summary>
        bool NavigateToTraceView();

        /// <summary>
        /// Navigates to project protection tab.
        /// </summary>
        bool NavigateToProjectProtectionView();

        /// <summary>
        /// Navigates to application protection tab.
        /// </summary>
        bool NavigateToApplicationProtectionView();

        /// <summary>
        /// Navigates to global properties configuration tab.
        /// </summary>
        bool NavigateToGlobalPropertiesConfigurationTab();

        /// <summary>
        /// Navigate to the Ethernet configurtion tab
        /// </summary>
        /// <returns></returns>
        bool NavigateToEthernetConfigurationView();

        #endregion

        /// <summary>
        /// Open a window to ask password to user
        /// </summary>
        /// <param name="type">type of password to ask (application or project</param>
        /// <param name="verifyPassword">Function to call to verify the password</param>
        /// <returns>true if the password is valid, false if canceled</returns>
        bool AskPassword(PasswordType type, Func<string, bool> verifyPassword);

        /// <summary>
        /// Set the title of the window with the project file name (if exists)
        /// </summary>
        /// <param name="fileName">project file name</param>
        void SetWindowTitle(string fileName);

        /// <summary>
        /// Ask user to apply entry in the current View.
        /// The ModuleMainPresenter will react to the event and everything will be automaticly apply
        /// </summary>
        void AskApplyChangesInTheCurrentView();

        /// <summary>
        /// Ask if view can apply changes in the current View (don't stop the process, user have to manualy re-apply the entry values.
        /// The default implemented call Display with a warning
        /// </summary>
        bool CanApplyChangesInTheCurrentView();

        /// <summary>
        /// Called on project exporting, so by default nothing is done
        /// View you call it in is the exporting view
        /// </summary>
        void OnProjectExporting();

        /// <summary>
        /// Displays comparison windows between given projects
        /// </summary>
        /// <param name="project1">Project #1</param>
        /// <param name="project2">Project #2</param>
        void DisplayProjectAndFileDifferences(ProjectDescriptor project1, ProjectDescriptor project2);
        
        /// <summary>
        /// Gets contacts local information from registration file
        /// </summary>
        string ContactLink { get ; }
    }
}
