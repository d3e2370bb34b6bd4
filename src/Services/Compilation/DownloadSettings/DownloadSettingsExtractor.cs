using System;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Settings = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.DownloadSettings;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.DownloadSettings
{
    /// <summary>
    /// Tells whether the download settings changed since the last compilation: the settings seen at the
    /// last check become the compiled ones on commit.
    /// </summary>
    internal class DownloadSettingsExtractor : IDownloadSettingsExtractor
    {
        private Settings _lastCompiledSettings;
        private Settings _lastCheckedSettings;

        /// <summary>
        /// True when the download settings changed since the last commit.
        /// </summary>
        public Boolean IsCompilationRequired(ProjectDescriptor project)
        {
            _lastCheckedSettings = CloneSettings(project);
            return _lastCompiledSettings == null || !AreEqual(_lastCompiledSettings, _lastCheckedSettings);
        }

        /// <summary>
        /// Keeps the settings of the last check as the compiled ones.
        /// </summary>
        public void CommitAsLastCompilation()
        {
            if (_lastCheckedSettings != null)
            {
                _lastCompiledSettings = _lastCheckedSettings;
            }
        }

        /// <summary>
        /// Keeps the project's current settings as the compiled ones.
        /// </summary>
        public void UpdateAfterDisconnection(ProjectDescriptor projectDescriptor)
        {
            _lastCompiledSettings = CloneSettings(projectDescriptor);
        }

        private static Settings CloneSettings(ProjectDescriptor project)
        {
            return (Settings)project.GlobalProperties.DownloadSettings.Clone();
        }

        private static bool AreEqual(Settings first, Settings second)
        {
            return first.DownloadSymbolsComments == second.DownloadSymbolsComments
                && first.DownloadPouNamesComments == second.DownloadPouNamesComments
                && first.DownloadRungNamesComments == second.DownloadRungNamesComments
                && first.DownloadIlComments == second.DownloadIlComments
                && first.DownloadProjectInfo == second.DownloadProjectInfo
                && first.DownloadCompanyProperties == second.DownloadCompanyProperties
                && first.DownloadFrontPageProperties == second.DownloadFrontPageProperties
                && first.DownloadWatchLists == second.DownloadWatchLists;
        }
    }
}
