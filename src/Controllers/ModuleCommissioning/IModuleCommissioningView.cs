using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning
{
    /// <summary>
    /// Interface between presenters and views of the Commissioning module.
    /// </summary>
    public interface IModuleCommissioningView : ICommonView
    {
        /// <summary>
        /// Sets the focus on the view.
        /// </summary>
        void SetFocus();

        /// <summary>
        /// Opens IP address editing for one network device. The controller is passed along with the
        /// device so the dialog can act on the network itself.
        /// </summary>
        void DisplayIpAddressConfiguration(Controllers.ModuleCommissioning.Connection.NetManageController netManageController, Controllers.ModuleCommissioning.Connection.ViewModel.NetworkCpuViewModel device);

        /// <summary>
        /// Opens a pop-up on the serial line configuration on a given viewModel.
        /// </summary>
        /// <param name="modemCpuViewModel">The viewModel where we edit the settings.</param>
        void DisplaySerialLineConfiguration(Controllers.ModuleCommissioning.Connection.ViewModel.ModemCpuViewModel modemCpuViewModel);

        /// <summary>
        /// Closes the serial line configuration window
        /// </summary>
        void CloseSerialLineConfigurationWindow();

        /// <summary>
        /// Shows settings before a download (if necessary)
        /// </summary>
        /// <param name="canResetMemories">User can reset the memories</param>
        /// <param name="canSelectMetadata">User can choose to download with metadata.</param>
        void ShowDownloadSettingsWindow(bool isConnected, bool canResetMemories, bool canSelectMetadata);

        /// <summary>
        /// Closes the settings before a download (if necessary)
        /// </summary>
        void CloseDownloadSettingsWindow();

        /// <summary>
        /// Displays comparison windows between given projects
        /// </summary>
        /// <param name="project1">Project #1</param>
        /// <param name="project2">Project #2</param>
        void DisplayPcAndPlcDifferences(ProjectDescriptor project1, ProjectDescriptor project2);
    }
}
