/*
 * Checks report settings. Section choices made before apply are kept in the view model and in the
 * repository, and a choice made after apply is dropped by cancel. Opening a project again selects
 * the Symbols section again.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Report
{
    [Collection("Program")]
    public class ReportSettingsTests
    {
        /// <summary>
        /// Yields each section before its children, depth first, so Single can find a section at
        /// any depth. It throws if two sections share a FactoryId.
        /// </summary>
        private static IEnumerable<SubReportSettingViewModel> Flatten(IEnumerable<SubReportSettingViewModel> sections)
        {
            return sections.SelectMany(s => new[] { s }.Concat(Flatten(s.Children)));
        }

        [Fact]
        public void ApplyKeepsTheChosenSectionsAndCancelDropsUnappliedChoices()
        {
            TestProject.Open();
            // The using block disposes the controller at the end of the test.
            using (var controller = new ReportViewController())
            {
                var settings = (ReportSettingsViewModel)controller.CurrentReportViewModel;
                SubReportSettingViewModel symbols = Flatten(settings.Sections).Single(s => s.SubReport.FactoryId == "Symbols");
                SubReportSettingViewModel constants = Flatten(settings.Sections).Single(s => s.SubReport.FactoryId == "ConstantWords");
                // Nothing has changed yet, so apply is disabled.
                Assert.False(controller.ApplyCommandCanExecute());

                symbols.IsSelected = false;
                constants.PrintOnlyUsedData = false;
                controller.ApplyCommandExecute();
                symbols.IsSelected = true;
                controller.CancelCommandExecute();

                Assert.False(controller.IsSelected(symbols.SubReport));
                Assert.False(symbols.IsSelected);
                Assert.False(settings.DeepDirty);
                // A new repository reads the setting by the section's Guid, showing the applied
                // value is stored and not only held by the view model.
                Assert.False(new ReportRepositoryBase().GetSubreportConfiguration(constants.SubReport.Guid).PrintOnlyUsedData);
                TestProject.Open();
                Assert.True(symbols.IsSelected);
            }
        }
    }
}
