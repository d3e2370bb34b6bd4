/*
 * Builds the display-page part of the report by walking the project's display pages in their
 * stored order. Each page is turned into a report data object chosen by its template type. Menu
 * pages and every page footer are resolved against `NavigationViewModel.AvailableDestinations`.
 * Pages whose template has no case below are left out of the result. The class part also holds two
 * compiled patterns for PLC address strings.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Base class for the report generator repository
    /// </summary>
    public partial class ReportRepositoryBase : IReportRepository
    {
        #region Methods

        /// <summary>
        /// get data of all KP pages
        /// </summary>
        public ReportDisplayPagesData GetDisplayPages(ProjectDescriptor projectDescriptor)
        {
            // A project with no pages, or with only unhandled templates, yields this empty
            // collection rather than null.
            ReportDisplayPagesData reportDisplayPagesData = new ReportDisplayPagesData();

            foreach (KP_Page page in projectDescriptor.DisplayConfiguration.Pages)
            {
                ReportDisplayPageData reportDisplayPageData = null;
                // Only the six listed template types produce an entry; any other template leaves
                // the variable null, so that page is skipped.
                switch (page.TemplateId)
                {
                    case TemplateType.MenuDest:
                        // Menu pages are the only template whose body needs the destination list,
                        // to resolve the targets of their menu entries.
                        reportDisplayPageData = new ReportDisplayPageMenuTemplateData(page, NavigationViewModel.AvailableDestinations);
                        break;
                    case TemplateType.Monitoring:
                        reportDisplayPageData = new ReportDisplayPageMonitorData(page);
                        break;
                    case TemplateType.TableIoMapping:
                    // Both I/O mapping templates fall through to the same control-table data
                    // class, so their report output has one shape.
                    case TemplateType.TableReflexIoMapping:
                        reportDisplayPageData = new ReportDisplayPageCtrlTableData(page);
                        break;
                    case TemplateType.BarGraph:
                        reportDisplayPageData = new ReportDisplayPageBarGraphData(page);
                        break;
                    case TemplateType.VumeterReflex:
                        reportDisplayPageData = new ReportDisplayPageVuMeterData(page);
                        break;
                    case TemplateType.DoubleBarGraph:
                        reportDisplayPageData = new ReportDisplayPageDoubleBarGraphData(page);
                        break;
                }

                // The footer is read only for pages that were kept, so skipped templates also lose
                // their footer events.
                if (reportDisplayPageData != null)
                {
                    // Footer events are read after the body object is built and before it is
                    // added, so every added page carries both.
                    reportDisplayPageData.ReadPageFooterEvents(page, NavigationViewModel.AvailableDestinations);
                    reportDisplayPagesData.Add(reportDisplayPageData);
                }
            }

            return reportDisplayPagesData;
        }

        #region Private

        /// <summary>
        /// Matches an address followed by a bit selector, such as "%MW10:X3"; group 1 captures
        /// "%MW10". Because `\w` also matches digits, backtracking makes sure the address still
        /// ends in at least one digit.
        /// </summary>
        private readonly Regex _bitExtraction = new Regex("^(%\\w+\\d+):(X|x)\\d+");
        /// <summary>
        /// Splits an address with an optional sub-index and a count. For "%MW10.2:5", group 2 is
        /// "MW", group 3 is "10", group 5 is "2" and group 6 is "5". Without ".2", groups 4 and 5
        /// are empty.
        /// </summary>
        private readonly Regex _bitArray = new Regex("^(%(\\D+)(\\d+))(\\.(\\d+))?:(\\d+)");

        #endregion

        #endregion
    }
}
