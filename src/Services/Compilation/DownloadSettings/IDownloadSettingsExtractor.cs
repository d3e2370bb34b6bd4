using System;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.DownloadSettings
{
    /// <summary>
    /// This interface allows to know if compilation is required
    /// Regarding the download settings
    /// </summary>
    internal interface IDownloadSettingsExtractor
    {
        /// <summary>
        /// True when the download settings changed since the last commit.
        /// </summary>
        Boolean IsCompilationRequired(ProjectDescriptor project);

        /// <summary>
        /// Call after a successful compile so the next check compares against this state.
        /// </summary>
        void CommitAsLastCompilation();

        void UpdateAfterDisconnection(ProjectDescriptor projectDescriptor);
    }
}
