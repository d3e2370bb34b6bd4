using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.FirmwareUpdate
{
    /// <summary>
    /// Firmware Update Controller.
    /// </summary>
    public class FirmwareUpdateController : BaseController<IFirmwareUpdateView>
    {
        private string _fileLocation;
        private string _outputInformations;

        #region Properties
        /// <summary>
        /// The File's Location.
        /// </summary>
        public string FileLocation
        {
            get { return _fileLocation; }
            set
            {
                _fileLocation = value;
                RaisePropertyChanged("FileLocation");
            }
        }

        /// <summary>
        /// The output informations.
        /// </summary>
        public string OutputInformations
        {
            get { return _outputInformations; }
            set
            {
                _outputInformations = value;
                RaisePropertyChanged("OutputInformations");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareUpdateController"/> class.
        /// </summary>
        public FirmwareUpdateController()
        {
        }
        #endregion

        #region Commands
        /// <summary>
        /// Executes the UpdateCommand to update the firmware of the controller.
        /// </summary>
        public void UpdateCommandExecute()
        {
            // The file chosen in FileLocation is passed to the update; with none chosen the
            // loader asks for it.
            var result = FirmwareUpdateHelper.Update(string.IsNullOrEmpty(FileLocation) ? null : FileLocation, null, null);
            // A false result is reported to the user as no controller being found.
            if (!result)
            {
                AttachedView.Display(LocalizationResources.FirmwareUpdateControllerNotFoundMessage, LocalizationResources.FirmwareUpdateControllerNotFoundTitle, InformationLevel.Exclamation);
            }
        }

        /// <summary>
        /// Checks if the ApplicationContext is connected.
        /// </summary>
        /// <returns>True if the ApplicationContext is not connected else false.</returns>
        public bool UpdateCommandCanExecute()
        {
            // Updating is offered only while the application is not connected to a controller.
            return !ApplicationContext.IsConnected;
        }

        /// <summary>
        /// Reset the FileLocation and the Output informations.
        /// </summary>
        public void ResetCommandExecute()
        {
            FileLocation = string.Empty;
            OutputInformations = string.Empty;
        }

        /// <summary>
        /// Determines whether ResetCommandCanExecute.
        /// </summary>
        public bool ResetCommandCanExecute()
        {
            // Reset is available only when there is something to clear, whether a path or output
            // text.
            return !string.IsNullOrEmpty(FileLocation) || !string.IsNullOrEmpty(OutputInformations);
        }

        /// <summary>
        /// Executes the ChangefilePathCommand.
        /// </summary>
        public void ChangeFilePathCommandExecute()
        {
            var file = AttachedView.GetPathFileToOpen();
            // A cancelled or empty selection keeps the previously chosen file.
            if (!string.IsNullOrEmpty(file))
            {
                FileLocation = file;
            }
        }

        /// <summary>
        /// Condition for the ChangefilePath Command Execution.
        /// </summary>
        public bool ChangeFilePathCommandCanExecute()
        {
            return true;
        }
        #endregion
    }
}
