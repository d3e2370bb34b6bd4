using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// The report settings: the sections of the report configuration that the settings show, edited
    /// apart from the project; SaveCurrentViewModel writes them into the current project's report
    /// settings, CleanCurrentViewModel reads them back.
    /// </summary>
    public class ReportSettingsViewModel : DirtyViewModelBase, IDirtyViewModel
    {
        private readonly List<SubReportSettingViewModel> _sections;

        /// <summary>
        /// Creates the settings of <paramref name="subReports"/> with the current project's values.
        /// </summary>
        public ReportSettingsViewModel(IEnumerable<SubReport> subReports)
        {
            _sections = Create(subReports);
            CleanCurrentViewModel();
        }

        /// <summary>
        /// Gets the settings of the top sections (a section hidden in the report settings is left out
        /// with its children).
        /// </summary>
        public List<SubReportSettingViewModel> Sections
        {
            get { return _sections; }
        }

        /// <summary>
        /// Gets whether a section's setting was changed and not applied.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty || All(_sections).Any(s => s.Dirty); }
        }

        /// <summary>
        /// Writes the settings into the current project's report settings.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            List<SubReportConfiguration> settings = SoMachineBasicContext.Instance.CurrentProject.ReportConfiguration.SubReportConfigurations;
            foreach (SubReportSettingViewModel section in All(_sections))
            {
                SubReportConfiguration setting = settings.FirstOrDefault(s => s.Id == section.SubReport.Guid);
                if (setting == null)
                {
                    setting = new SubReportConfiguration { Id = section.SubReport.Guid };
                    settings.Add(setting);
                }
                setting.IsSelected = section.IsSelected;
                setting.PrintOnlyUsedData = section.PrintOnlyUsedData;
                section.SetClean();
            }
            SetClean();
        }

        /// <summary>
        /// Reads the settings back from the current project (a section it has no setting for is printed,
        /// with the default of its data selection).
        /// </summary>
        public void CleanCurrentViewModel()
        {
            List<SubReportConfiguration> settings = SoMachineBasicContext.Instance.CurrentProject.ReportConfiguration.SubReportConfigurations;
            foreach (SubReportSettingViewModel section in All(_sections))
            {
                SubReportConfiguration setting = settings.FirstOrDefault(s => s.Id == section.SubReport.Guid);
                DataSelection selection = section.SubReport.DataSelection;
                section.IsSelected = setting == null || setting.IsSelected;
                section.PrintOnlyUsedData = setting == null ? selection == null || selection.UsedOnlyByDefault : setting.PrintOnlyUsedData;
                section.SetClean();
            }
            SetClean();
        }

        private static List<SubReportSettingViewModel> Create(IEnumerable<SubReport> subReports)
        {
            return (subReports ?? Enumerable.Empty<SubReport>())
                .Where(s => !s.HideInReportSetting)
                .Select(s => new SubReportSettingViewModel(s, Create(s.Children)))
                .ToList();
        }

        private static IEnumerable<SubReportSettingViewModel> All(IEnumerable<SubReportSettingViewModel> sections)
        {
            return sections.SelectMany(s => new[] { s }.Concat(All(s.Children)));
        }
    }
}
