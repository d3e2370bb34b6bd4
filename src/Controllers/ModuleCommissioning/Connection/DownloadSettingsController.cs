/*
 * Drives the download-settings popup. The constructor wraps the current project's download
 * settings in a view model. Apply saves that view model and has the connection controller analyse
 * metadata synchronization, while Cancel only calls the view model's clean method. Both paths end
 * by telling the attached view to close the popup.
 */
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public class DownloadSettingsController : BaseController<IDownloadSettingsView>
    {
        #region Properties

        private readonly DownloadSettingsViewModel _downloadSettingsViewModel;
        private readonly ConnectionController _connectionController;

        public DownloadSettingsViewModel DownloadSettingsViewModel
        {
            get { return _downloadSettingsViewModel; }
        }

        #endregion

        #region Constructor
        public DownloadSettingsController(ConnectionController connectionController, bool isConnected,
            bool canResetMemories, bool canSelectMetadata)
        {
            _connectionController = connectionController;
            // The view model is built over the download settings in the current project's global
            // properties, with the three flags passed through unchanged.
            _downloadSettingsViewModel = new DownloadSettingsViewModel(CurrentProject.GlobalProperties.DownloadSettings,
                isConnected, canResetMemories, canSelectMetadata);
        }

        #endregion

        #region Commands

        protected bool ApplyCommandCanExcecute()
        {
            return _downloadSettingsViewModel != null && _downloadSettingsViewModel.IsValid;
        }

        /// <summary>
        /// This method does not check validity itself; only ApplyCommandCanExcecute does. Saving
        /// comes before the metadata synchronization analysis, and the popup closes only after both
        /// have run.
        /// </summary>
        protected void ApplyCommandExcecute()
        {
            if (_downloadSettingsViewModel != null)
            {
                _downloadSettingsViewModel.SaveCurrentViewModel();
            }

            _connectionController.AnalyseMetadataSynchronization();

            AttachedView.NotifyClosePopup();
        }

        protected bool CancelCommandCanExcecute()
        {
            return _downloadSettingsViewModel != null;
        }

        /// <summary>
        /// Cancel skips the metadata analysis and calls the view model's clean method before
        /// closing, so nothing is saved on this path.
        /// </summary>
        protected void CancelCommandExecute()
        {
            if (_downloadSettingsViewModel != null)
            {
                _downloadSettingsViewModel.CleanCurrentViewModel();
            }

            AttachedView.NotifyClosePopup();
        }
        #endregion
    }
}
