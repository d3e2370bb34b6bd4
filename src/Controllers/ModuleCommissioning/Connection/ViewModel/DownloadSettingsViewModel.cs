using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    /// <summary>
    /// View model of the download settings pop-up: edits a copy of the project's download settings,
    /// which is written back on save and reloaded on clean.
    /// </summary>
    public class DownloadSettingsViewModel : DirtyViewModelBase
    {
        #region Fields

        private readonly DownloadSettings _downloadSettings;
        private readonly DownloadSettings _editedSettings;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadSettingsViewModel"/> class.
        /// </summary>
        /// <param name="downloadSettings">The project's download settings.</param>
        /// <param name="isConnected">Whether a controller is connected.</param>
        /// <param name="canResetMemories">Whether the memories may be reset.</param>
        /// <param name="canSelectMetadata">Whether the metadata to download may be chosen.</param>
        public DownloadSettingsViewModel(DownloadSettings downloadSettings, bool isConnected, bool canResetMemories, bool canSelectMetadata)
        {
            _downloadSettings = downloadSettings;
            _editedSettings = (DownloadSettings)downloadSettings.Clone();
            IsConnected = isConnected;
            CanResetMemories = canResetMemories;
            CanSelectMetadata = canSelectMetadata;
            _editedSettings.PropertyChanged += (sender, args) => Dirty = true;
        }

        #endregion

        #region Properties

        /// <summary>Gets the edited copy of the settings (the view binds its options).</summary>
        public DownloadSettings Settings
        {
            get { return _editedSettings; }
        }

        /// <summary>Gets a value indicating whether a controller is connected.</summary>
        public bool IsConnected { get; private set; }

        /// <summary>Gets a value indicating whether the memories may be reset.</summary>
        public bool CanResetMemories { get; private set; }

        /// <summary>Gets a value indicating whether the metadata to download may be chosen.</summary>
        public bool CanSelectMetadata { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the edited settings into the project's settings.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            _downloadSettings.Load(_editedSettings);
            SetClean();
        }

        /// <summary>
        /// Discards the edits: reloads the project's settings.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            _editedSettings.Load(_downloadSettings);
            SetClean();
        }

        #endregion
    }
}
