/*
 * Decides whether a project must be recompiled by asking three extractors (IL code, configuration
 * and download settings) to check a clone of the current project, and stores the last compilation
 * back into them. Two flags steer this cycle. The force flag makes the next check return true
 * once. The discard flag stops the next commit or post-disconnection update from storing anything.
 * IsCompilationRequired clears the discard flag only on its optimized path, so a discard set
 * earlier lasts until that path runs.
 */
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.DownloadSettings;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation
{
    public class CompilationManager : ICompilationManager
    {
        private readonly ProjectDescriptor       _currentProject;
        private readonly IIlCodeExtractor        _ilCodeExtractor;
        private readonly IConfigurationExtractor _configurationExtractor;
        private readonly IDownloadSettingsExtractor _downloadSettingsExtractor;

        private bool _discardCompilation;
        private bool _forceCompilation;

        private IProgramValidationService _programValidationService;

        public CompilationManager(ProjectDescriptor currentProject)
        {
            _currentProject = currentProject;

            // Both extractors are built for ProjectType.PcProject, whatever project descriptor is
            // passed in.
            _ilCodeExtractor = new IlCodeExtractor(ProjectType.PcProject);
            _configurationExtractor = new ConfigurationExtractor(ProjectType.PcProject);
            _downloadSettingsExtractor = new DownloadSettingsExtractor();
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
        }

        public bool IsCompilationRequired()
        {
            // Without optimized compilation every check returns true and sets discard, so the
            // following commit stores nothing.
            if (!Supports.SupportsOptimizedCompilation(_currentProject.ManagementLevel))
            {
                DiscardLastCompilation();
                return true;
            }

            // The force flag is one-shot: it is reset here, and the discard flag keeps its current
            // value.
            if (_forceCompilation)
            {
                _forceCompilation = false;
                return true;
            }

            _discardCompilation = false;
            // All three checks receive one shared clone taken at this moment, not _currentProject
            // itself.
            ProjectDescriptor clonedProject = ProjectHelper.CloneProject(_currentProject);

            // Each result goes into its own variable before they are combined, so every extractor
            // runs its check even when an earlier one already reports a change.
            bool ilCodeCompilationRequired =
                _ilCodeExtractor.IsCompilationRequired(clonedProject);

            bool downloadSettingsCompilationRequired =
                _downloadSettingsExtractor.IsCompilationRequired(clonedProject);

            bool configurationCompilationRequired =
                _configurationExtractor.IsCompilationRequired(clonedProject);

            return ilCodeCompilationRequired || configurationCompilationRequired || downloadSettingsCompilationRequired;
        }

        public void CommitAsLastCompilation(int lightMatadataSize)
        {
            // A discarded compilation stores nothing, and LightMatadataSize keeps its previous
            // value.
            if (_discardCompilation)
            {
                return;
            }

            ProjectDescriptor clonedProject = ProjectHelper.CloneProject(_currentProject);

            _ilCodeExtractor.UpdateAfterDisconnection(clonedProject);

            _configurationExtractor.UpdateAfterDisconnection(clonedProject);

            _downloadSettingsExtractor.UpdateAfterDisconnection(clonedProject);

            this.LightMatadataSize = lightMatadataSize;
        }

        public int LightMatadataSize
        {
            get;
            private set;
        }

        public void UpdateDownloadSettings(ProjectDescriptor project)
        {
            // Commits only the download-settings state; the IL code and configuration snapshots
            // are left as they were.
            _downloadSettingsExtractor.CommitAsLastCompilation();
        }

        public void UpdateAfterDisconnection()
        {
            if (!_discardCompilation)
            {
                ProjectDescriptor clonedProject = ProjectHelper.CloneProject(_currentProject);

                _ilCodeExtractor.UpdateAfterDisconnection(clonedProject);

                _configurationExtractor.UpdateAfterDisconnection(clonedProject);

                _downloadSettingsExtractor.UpdateAfterDisconnection(clonedProject);
            }
            else
            {
                // A discarded compilation also makes the IL code extractor cancel its last
                // compilation.
                CancelLastCompilation();
            }
        }

        public void DiscardLastCompilation()
        {
            _discardCompilation = true;
        }

        public void CancelLastCompilation()
        {
            // Discard stays set until IsCompilationRequired next reaches its optimized path.
            DiscardLastCompilation();
            _ilCodeExtractor.CancelLastCompilation();
        }

        public void ForceNextCompilation()
        {
            _forceCompilation = true;
        }
    }
}
