using System;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// What a download sends to the controller besides the application.
    /// </summary>
    [Serializable]
    public class DownloadSettings : BaseEntity, ICloneable
    {
        #region Fields

        private bool _downloadSymbolsComments = true;
        private bool _downloadPouNamesComments = true;
        private bool _downloadRungNamesComments = true;
        private bool _downloadIlComments = true;
        private bool _downloadProjectInfo = true;
        private bool _downloadCompanyProperties = true;
        private bool _downloadFrontPageProperties = true;
        private bool _downloadWatchLists = true;
        private bool _resetMemories;

        #endregion

        #region Properties

        /// <summary>Gets or sets whether symbols and their comments are sent.</summary>
        public bool DownloadSymbolsComments
        {
            get { return _downloadSymbolsComments; }
            set { if (_downloadSymbolsComments != value) { _downloadSymbolsComments = value; RaisePropertyChanged("DownloadSymbolsComments"); } }
        }

        /// <summary>Gets or sets whether POU names and comments are sent.</summary>
        public bool DownloadPouNamesComments
        {
            get { return _downloadPouNamesComments; }
            set { if (_downloadPouNamesComments != value) { _downloadPouNamesComments = value; RaisePropertyChanged("DownloadPouNamesComments"); } }
        }

        /// <summary>Gets or sets whether rung names and comments are sent.</summary>
        public bool DownloadRungNamesComments
        {
            get { return _downloadRungNamesComments; }
            set { if (_downloadRungNamesComments != value) { _downloadRungNamesComments = value; RaisePropertyChanged("DownloadRungNamesComments"); } }
        }

        /// <summary>Gets or sets whether IL comments are sent.</summary>
        public bool DownloadIlComments
        {
            get { return _downloadIlComments; }
            set { if (_downloadIlComments != value) { _downloadIlComments = value; RaisePropertyChanged("DownloadIlComments"); } }
        }

        /// <summary>Gets or sets whether the project information is sent.</summary>
        public bool DownloadProjectInfo
        {
            get { return _downloadProjectInfo; }
            set { if (_downloadProjectInfo != value) { _downloadProjectInfo = value; RaisePropertyChanged("DownloadProjectInfo"); } }
        }

        /// <summary>Gets or sets whether the company properties are sent.</summary>
        public bool DownloadCompanyProperties
        {
            get { return _downloadCompanyProperties; }
            set { if (_downloadCompanyProperties != value) { _downloadCompanyProperties = value; RaisePropertyChanged("DownloadCompanyProperties"); } }
        }

        /// <summary>Gets or sets whether the front-page properties are sent.</summary>
        public bool DownloadFrontPageProperties
        {
            get { return _downloadFrontPageProperties; }
            set { if (_downloadFrontPageProperties != value) { _downloadFrontPageProperties = value; RaisePropertyChanged("DownloadFrontPageProperties"); } }
        }

        /// <summary>Gets or sets whether the watch lists are sent.</summary>
        public bool DownloadWatchLists
        {
            get { return _downloadWatchLists; }
            set { if (_downloadWatchLists != value) { _downloadWatchLists = value; RaisePropertyChanged("DownloadWatchLists"); } }
        }

        /// <summary>Gets or sets whether the memories of the controller are reset by the download.</summary>
        public bool ResetMemories
        {
            get { return _resetMemories; }
            set { if (_resetMemories != value) { _resetMemories = value; RaisePropertyChanged("ResetMemories"); } }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the settings.
        /// </summary>
        public object Clone()
        {
            var clone = new DownloadSettings();
            clone.Load(this);
            return clone;
        }

        /// <summary>
        /// Takes the settings of <paramref name="source"/>.
        /// </summary>
        public void Load(DownloadSettings source)
        {
            DownloadSymbolsComments = source.DownloadSymbolsComments;
            DownloadPouNamesComments = source.DownloadPouNamesComments;
            DownloadRungNamesComments = source.DownloadRungNamesComments;
            DownloadIlComments = source.DownloadIlComments;
            DownloadProjectInfo = source.DownloadProjectInfo;
            DownloadCompanyProperties = source.DownloadCompanyProperties;
            DownloadFrontPageProperties = source.DownloadFrontPageProperties;
            DownloadWatchLists = source.DownloadWatchLists;
            ResetMemories = source.ResetMemories;
        }

        #endregion
    }
}
